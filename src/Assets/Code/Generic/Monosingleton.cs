/*
 * Keeps one live component of type T per play session, reachable through Instance. Create
 * instantiates it from a Resources prefab named "#" plus the type name. While playing, each new
 * copy's Awake destroys the previous one's GameObject, takes over the static reference and
 * survives scene loads. OnDestroy clears the reference only when the current instance goes.
 */
using System;
using UnityEngine;
namespace Assets.Code.Generic
{
    [ExecuteInEditMode]
    public class Monosingleton<T> : Generic.Singleton where T : Singleton
    {
        protected static T _instance;
        
        public static T Instance
        {
            get
            {
                return _instance;
            }
        }
        public static void Create()
        {
            if(_instance == null)
            {

                // Instance stays null here if the loaded prefab has no T component.
                _instance = ((GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("#" + typeof(T).Name))).GetComponent<T>();
               
            }
            _instance.name = _instance.name.Replace("(Clone)","");
        }
        public static bool Exists
        {
            get { return _instance != null; }
        }

        private void OnEnable()
        {
            name = "#" + typeof(T).Name;
        }

        protected virtual void Awake()
        {
            if(Application.isPlaying)
            {
                if (_instance != this)
                {
                    if (_instance != null)
                        Destroy(_instance.gameObject);
                }
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            // An older copy destroyed by a newer one's Awake must not null out the newcomer's
            // reference.
            if (_instance == this)
            {
                _instance = null;

            }
        }
    }
}
