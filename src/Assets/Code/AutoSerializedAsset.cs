using UnityEngine;

namespace Assets.Code
{
    /// <summary>
    /// A settings asset of which the game has one: it is loaded from Resources by the type's name
    /// and, where no such asset exists, made in memory so the field defaults apply.
    /// </summary>
    public class AutoSerializedAsset<T> : ScriptableObject where T : ScriptableObject
    {
        private static T _asset;

        /// <summary>
        /// The one asset of T, loaded or made on first use and kept from then on.
        /// </summary>
        public static T Asset
        {
            get
            {
                if (_asset == null)
                {
                    _asset = Resources.Load<T>(typeof(T).Name);
                    if (_asset == null)
                        _asset = CreateInstance<T>();
                }
                return _asset;
            }
        }

        /// <summary>
        /// The same asset as Asset.
        /// </summary>
        public static T Instance
        {
            get { return Asset; }
        }
    }
}
