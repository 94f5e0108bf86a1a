/*
 * Runs the in-game chat panel. While the panel is active it keeps the text input focused and
 * scrolls the message list with the mouse wheel, and on Return it sends the typed text through the
 * local player's entity and hides itself. The static Instance, Active and ToggledFrame let other
 * code reach the panel and tell whether it is open, and OnEnable and OnDisable keep Active and
 * ToggledFrame current. AddMessage stacks each new message at the bottom of the container and
 * pushes older ones up.
 */
using Assets.Code.GameLogic;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking;


namespace Assets.Code.GameLogic.UI.Dialogues.Chat
{
    public class ChatInterfaces : MonoBehaviour
    {
        public static ChatInterfaces Instance { get; private set; }
        public static bool Active { get; private set; }

        /// <summary>
        /// The frame the panel last opened or closed: the Return that did it opens or sends nothing more.
        /// </summary>
        public static int ToggledFrame { get; private set; }

        public tk2dTextMesh Example;
        public tk2dUITextInput TextInput;
        public Transform container;

        private void Awake()
        {
            Instance = this;
            // The default container position is captured here, before the first OnEnable moves
            // it, and restored on every later enable.
            _defaultContainerLocalPos = container.localPosition;
        }

        private Vector3 _defaultContainerLocalPos;

        private void Start()
        {
            // Hides the panel after Awake has captured its layout, so it starts closed; Example
            // only serves as the template for AddMessage.
            gameObject.SetActive(false);
            Example.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            Active = true;
            ToggledFrame = Time.frameCount;
            scroll = 0;

            container.transform.localPosition = _defaultContainerLocalPos;
        }

        private void OnDisable()
        {
            Active = false;
            ToggledFrame = Time.frameCount;
        }

        private float scroll = 0;

        private void Update()
        {
            if (Application.isPlaying)
            {
                // The panel closes itself outside a network session and while PlaytimeMenu.STATE
                // is false.
                if (!CustomNetworkManager.IsServer && !CustomNetworkManager.IsClient)
                {
                    gameObject.SetActive(false);
                    Active = false;
                }

                if (PlaytimeMenu.Instance != null && !PlaytimeMenu.STATE)
                {
                    gameObject.SetActive(false);
                    Active = false;
                }

                // Skipping the frame in ToggledFrame keeps the Return that opened the panel from
                // also sending and closing it. An empty input or no controlled entity sends
                // nothing, but the panel still closes.
                if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && ToggledFrame != Time.frameCount)
                {
                    if (!string.IsNullOrEmpty(TextInput.Text) && PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null)
                        PlayerController.Instance.CurrentLivingEntity.CallCmdSendChatMessage("^c9959" +
                                                                  Steamworks.SteamFriends.GetPersonaName() + ":^c9999 " +
                                                                  TextInput.Text);
                    TextInput.Text = string.Empty;
                    TextInput.InputDeselected();
                    gameObject.SetActive(false);
                }
                else
                {
                    TextInput.SetFocus();

                    // Each wheel step moves the list by twice its delta, kept within 0 to 100
                    // units above the default position, and the container approaches that target
                    // by a Lerp factor of deltaTime times 5.
                    scroll += Input.mouseScrollDelta.y*2;
                    scroll = Mathf.Clamp(scroll, 0, 100);
                    container.transform.localPosition = Vector3.Lerp(container.transform.localPosition,
                        _defaultContainerLocalPos - Vector3.up*scroll, Time.deltaTime*5);
                }
            }
        }

        public void AddMessage(string s)
        {
            var newMessage = Instantiate(Example.gameObject).GetComponent<tk2dTextMesh>();
            newMessage.transform.parent = container;
            // Sibling index 0 marks the newest message; older ones get higher indices.
            newMessage.transform.SetSiblingIndex(0);

            newMessage.transform.localPosition = new Vector3(-9, 2.3656f, 0);
            newMessage.text = s;
            newMessage.gameObject.SetActive(true);
            // The mesh is built now so its renderer bounds give the new message's height before
            // the others are moved.
            newMessage.ForceBuild();

            var bounds = newMessage.GetComponent<
                UnityEngine.MeshRenderer>().bounds;

            for (int i = 0; i < container.childCount; i++)
            {
                var otherMessage = container.GetChild(i).GetComponent<tk2dTextMesh>();
                if (otherMessage != Example && otherMessage != null && otherMessage != newMessage)
                {
                    // Messages past sibling index 20 are destroyed; Destroy takes effect after the
                    // frame, so they are still shifted in this pass.
                    if (otherMessage.transform.GetSiblingIndex() > 20)
                    {
                        Destroy(otherMessage.gameObject);
                    }
                    // Each older message moves up by the new one's height, so a message 0.5 units
                    // tall lifts every older one by 0.5.
                    otherMessage.transform.localPosition += bounds.size.y*Vector3.up;
                }
            }
        }
    }
}
