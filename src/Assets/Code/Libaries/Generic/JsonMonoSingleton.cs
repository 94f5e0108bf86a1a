/*
 * Stores typed settings for a singleton component in a JSON file under Settings/ named after T.
 * Each enum type parameter lists the keys for one value type: bool, string, int or float. Awake
 * loads the file into four dictionaries, the indexers read and write those dictionaries and raise
 * a static change event, and SaveToFile writes them back, which also happens when the current
 * instance is destroyed or replaced. Instance builds a fresh GameObject on first use while
 * playing, so the file is first read on first access.
 */
using Assets.Code.Generic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Libaries.Generic
{
    /// <summary>
    /// BOOLS, STRINGS, INTS and FLOATS must be enum types, since Enum.GetValues is called on each;
    /// their member names become the JSON field names.
    /// </summary>
    public class JsonMonoSingleton<T, BOOLS, STRINGS, INTS, FLOATS> : Singleton where T : Singleton
    {
        protected static T _instance;
        /// <summary>
        /// A relative path resolved against the process's current directory; the folder is not
        /// created here, so the file calls throw DirectoryNotFoundException if it is missing.
        /// </summary>
        private const string Path = "Settings/";

        /// <summary>
        /// Filled only by CacheFromJSON during load; the indexers read and write these, and
        /// AddToJSON reads them when saving.
        /// </summary>
        private Dictionary<BOOLS, bool> _bools = new Dictionary<BOOLS, bool>();
        private Dictionary<STRINGS, string> _strings = new Dictionary<STRINGS, string>();
        private Dictionary<INTS, int> _ints = new Dictionary<INTS, int>();
        private Dictionary<FLOATS, float> _floats = new Dictionary<FLOATS, float>();

        
        /// <summary>
        /// Scratch object, replaced on every Deserialize and Serialize call.
        /// </summary>
        private JSONObject _json;
        public JsonMonoSingleton()
        {

        }

        /// <summary>
        /// Static, so handlers are shared by every instance of the same closed generic type; only
        /// the indexer setters raise these, loading does not.
        /// </summary>
        public static event Action<BOOLS, bool> OnChangeB;
        public static event Action<STRINGS, string> OnChangeS;
        public static event Action<INTS, int> OnChangeI;
        public static event Action<FLOATS, float> OnChangeF;

        /// <summary>
        /// Outside play mode Create does nothing, so this returns null there.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (!Exists)
                {
                    Create();
                }

                return _instance;
            }
        }

        public static void Create()
        {
            if (_instance == null && Application.isPlaying)
            {
                // AddComponent runs Awake at once, which already sets _instance and loads the
                // file; this assignment stores the same component again.
                _instance = new GameObject("#" + typeof(T).Name).AddComponent<T>();
            }
        }



        public static bool Exists
        {
            get { return _instance != null; }
        }

        private void OnEnable()
        {
            name = "#" + typeof(T).Name;
        }

        /// <summary>
        /// A newer instance wins: the previous one saves its values and its GameObject is destroyed,
        /// and its OnDestroy then sees _instance already pointing here, so it neither clears it nor
        /// saves again. Loading happens here, after that save, so values are ready before any Start.
        /// </summary>
        private void Awake()
        {
            if (Application.isPlaying)
            {
                if (_instance != this)
                {
                    if (_instance != null)
                    {
                        (_instance as JsonMonoSingleton<T, BOOLS, STRINGS, INTS, FLOATS>).SaveToFile();
                        Destroy(_instance.gameObject);
                    }
                }
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
                LoadFromFile();
            }
        }

        protected virtual void Start()
        {




        }

        /// <summary>
        /// Only the current instance saves, so a copy that was already replaced does not overwrite
        /// the file.
        /// </summary>
        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
                SaveToFile();
            }
        }

        /// <summary>
        /// A missing file is created empty, so Deserialize parses an empty string and every key
        /// falls back to the defaults in ReadFromJson. SetDefaults runs before that parse, so
        /// any values it writes through the indexers are added first and the later Add calls for
        /// those keys throw and are only logged.
        /// </summary>
        private void LoadFromFile()
        {
    
            // For a T named Audio the path is "Settings/Audio.json".
            if (!File.Exists(Path+ typeof(T).Name+ ".json"))
            {
                // Dispose releases the new file's handle so ReadAllText below can open it.
                File.Create(Path + typeof(T).Name + ".json").Dispose();
                SetDefaults();
            }


            Deserialize(File.ReadAllText(Path + typeof(T).Name + ".json"));
        }

        /// <summary>
        /// CacheFromJSON uses Add, so calling this again leaves already cached keys at their old
        /// values; each duplicate key throws and is only logged.
        /// </summary>
        public void Deserialize(string json)
        {
            _json = new JSONObject(json);
            CacheFromJSON();
        }

        public void SaveToFile()
        {
    
            File.WriteAllText(Path + typeof(T).Name + ".json", Serialize());
        }

        /// <summary>
        /// A key missing from its dictionary throws KeyNotFoundException, which AddToJSON logs, and
        /// that field is left out of the output.
        /// </summary>
        public string Serialize()
        {
            _json = new JSONObject();
            AddToJSON();
            return _json.Print(true);
        }


        /// <summary>
        /// The getter throws KeyNotFoundException for a key never loaded; the setter adds or
        /// overwrites and raises the event even when the value is unchanged.
        /// </summary>
        public bool this[BOOLS b]
        {
            get { return _bools[b]; }
            set
            {
                _bools[b] = value;
                if(OnChangeB != null)
                {
                    OnChangeB(b, value);
                }
                
            }
        }
        public string this[STRINGS b]
        {
            get { return _strings[b]; }
            set
            {
                _strings[b] = value;
                if (OnChangeS != null)
                {
                    OnChangeS(b, value);
                }
            }
        }
        public int this[INTS b]
        {
            get { return _ints[b]; }
            set
            {
                _ints[b] = value;
                if (OnChangeI != null)
                {
                    OnChangeI(b, value);
                }
            }
        }
        public float this[FLOATS b]
        {
            get { return _floats[b]; }
            set
            {
                _floats[b] = value;
                if (OnChangeF != null)
                {
                    OnChangeF(b, value);
                }
            }
        }
        /// <summary>
        /// Runs only when the settings file did not exist, before it is parsed.
        /// </summary>
        protected virtual void SetDefaults()
        {


        }
        


        /// <summary>
        /// A missing field is added to _json with a default (false, empty string, 0 or 0f) and that
        /// default is returned. For example, an absent key Muted becomes a false field and reads as
        /// false.
        /// </summary>
        private bool ReadFromJson(BOOLS e)
        {

            if (!_json.HasField(e.ToString()))
                _json.AddField(e.ToString(), false);
            return _json.GetField(e.ToString()).b;

        
        }
        private string ReadFromJson(STRINGS e)
        {
            if (!_json.HasField(e.ToString()))
                _json.AddField(e.ToString(), string.Empty);
            return _json.GetField(e.ToString()).str;
        }
        private int ReadFromJson(INTS e)
        {
            if (!_json.HasField(e.ToString()))
                _json.AddField(e.ToString(), 0);
            return (int)_json.GetField(e.ToString()).i;
        }
        private float ReadFromJson(FLOATS e)
        {
            if (!_json.HasField(e.ToString()))
                _json.AddField(e.ToString(), 0f);
            return _json.GetField(e.ToString()).f;
        }



        /// <summary>
        /// Each key is wrapped on its own, so one failing key is logged and the rest still load;
        /// the order is bools, strings, floats, ints.
        /// </summary>
        private void CacheFromJSON()
        {


            foreach (BOOLS value in Enum.GetValues(typeof(BOOLS)).Cast<BOOLS>())
            {
                try
                {
                    _bools.Add(value, ReadFromJson(value));
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
            foreach (STRINGS value in Enum.GetValues(typeof(STRINGS)).Cast<STRINGS>())
            {
                try
                {
                    _strings.Add(value, ReadFromJson(value));
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
            foreach (FLOATS value in Enum.GetValues(typeof(FLOATS)).Cast<FLOATS>())
            {
                try
                {
                    _floats.Add(value, ReadFromJson(value));
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
            foreach (INTS value in Enum.GetValues(typeof(INTS)).Cast<INTS>())
            {
                try
                {
                    _ints.Add(value, ReadFromJson(value));
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
        }

        /// <summary>
        /// Fields are written in the same order as they are loaded, each group in enum declaration
        /// order.
        /// </summary>
        private void AddToJSON()
        {

            foreach (BOOLS value in Enum.GetValues(typeof(BOOLS)).Cast<BOOLS>())
            {
                try
                {
                    _json.AddField(value.ToString(), _bools[value]);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
            foreach (STRINGS value in Enum.GetValues(typeof(STRINGS)).Cast<STRINGS>())
            {
                try
                {
                    _json.AddField(value.ToString(), _strings[value]);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
            foreach (FLOATS value in Enum.GetValues(typeof(FLOATS)).Cast<FLOATS>())
            {
                try
                {
                    _json.AddField(value.ToString(), _floats[value]);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
            foreach (INTS value in Enum.GetValues(typeof(INTS)).Cast<INTS>())
            {
                try
                {
                    _json.AddField(value.ToString(), _ints[value]);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }


            }
        }





    }
}
