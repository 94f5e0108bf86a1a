/*
 * Persistent loading screen that loads a requested scene and then plays an intro before removing
 * itself. Callers use the static Load, which stores the scene name and callback and opens the
 * "LoadingGame" scene. The screen in that scene survives the next scene change through
 * DontDestroyOnLoad and runs the load coroutine. For scenes whose name ends in "map", it stays up
 * for about ten seconds while the camera is placed on the map again and again, then fades out in
 * the last second. Other scenes go straight to teardown and the callback.
 */
using System;
using System.Collections;
using Assets.Code.Generic;
using Assets.Code.GameLogic;
using Assets.Code.Maps;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Code.Scenarios.Tutorial;

namespace Assets.Code.UI
{
    public class LoadingScreen : MonoBehaviour
    {

        public tk2dSlicedSprite Background;
        public tk2dTextMesh text;

        public static string SceneName = "MainMenu";
        static System.Action OnLoad;

        void Start()
        {
            DontDestroyOnLoad(gameObject);
            StartLoading();
        }

        void StartLoading()
        {
            StartCoroutine(load(SceneName));
        }

        IEnumerator load(string sceneName)
        {
            // Taken now: a Load made while this screen still runs must not hand it its callback.
            System.Action onLoad = OnLoad;
            SceneManager.LoadScene(sceneName);
            // Two end-of-frame waits give the newly loaded scene's objects frames to run their
            // start-up code before InGameCamera.Instance and Map.Instance are checked.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            if (sceneName.EndsWith("map"))
            {
                Vector3 desiredCameraPos = Vector3.zero;
                if (InGameCamera.Instance != null)
                {
                    InGameCamera.Instance.PositionToMap();
                    desiredCameraPos = InGameCamera.Instance.transform.position;
                    InGameCamera.Enabled = true;
                    // The camera starts 50 units above its map position, and desiredCameraPos
                    // keeps the spot PositionToMap chose.
                    InGameCamera.Instance.transform.position += Vector3.up * 50;
                }

                float time = 0f;
                while (time < 10f)
                {
                    yield return new WaitForEndOfFrame();
                    time += Time.unscaledDeltaTime;
                    // The lerp factor time - 9f is below zero, which Color.Lerp clamps to zero,
                    // until nine seconds have passed, then it reaches 1 at ten seconds, so
                    // background and text fade only in the final second.
                    Background.color = Color.Lerp(Background.color, new Color(Background.color.r, Background.color.g, Background.color.b, 0f), time - 9f);

                    text.color = Color.Lerp(text.color, new Color(text.color.r, text.color.g, text.color.b, 0f), time - 9f);

                    if (time > 5f && time < 6f && Map.Instance != null)
                    {
                        InGameCamera.Instance.PositionToMap();
                    }
                    if (time > 6f && time < 7f && Map.Instance != null)
                    {
                        InGameCamera.Instance.PositionToMap();
                        InGameCamera.Instance.transform.position = desiredCameraPos + Vector3.up * 50;
                    }

                    if (time > 7f && time < 8f && Map.Instance != null)
                    {
                        InGameCamera.Instance.PositionToMap();
                    }

                    if (time > 8f && time < 9f && Map.Instance != null)
                    {
                        InGameCamera.Instance.PositionToMap();
                        InGameCamera.Instance.transform.position = desiredCameraPos + Vector3.up * 50;
                    }

                    if (time > 9f && Map.Instance != null)
                    {
                        InGameCamera.Instance.PositionToMap();
                    }
                }
            }
            Destroy(gameObject);

            if (Map.Instance != null)
            {
                InGameCamera.Instance.PositionToMap();
            }

            if (onLoad != null)
            {
                onLoad();
            }
        }

        static void Load()
        {
            SceneManager.LoadScene("LoadingGame");
        }

        public static void Load(string sceneName, System.Action onLoad)
        {
            Debug.Log("Loading scene: " + sceneName);


            SceneName = sceneName;
            OnLoad = onLoad;

            Load();
        }

    }

}
