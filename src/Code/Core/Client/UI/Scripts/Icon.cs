using UnityEngine;

namespace Code.Core.Client.UI.Scripts
{
    /// <summary>
    /// Shows a texture (an ability icon) on this object's renderer, which is hidden while there is
    /// no texture.
    /// </summary>
    public class Icon : MonoBehaviour
    {
        private Texture2D _texture;

        public Texture2D Texture
        {
            get { return this._texture; }
            set
            {
                this._texture = value;
                Renderer r = GetComponent<Renderer>();
                if (r == null)
                    return;
                r.enabled = value != null;
                if (value != null)
                    r.material.SetTexture("_MainTex", value);
            }
        }
    }
}
