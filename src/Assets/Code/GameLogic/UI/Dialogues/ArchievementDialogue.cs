/*
 * Pops up an achievement notice with a name, description and sprite and plays an opening
 * animation. It closes after ten seconds, or as soon as Space or Escape is held. Closing plays a
 * closing animation and destroys the object one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class ArchievementDialogue : Dialogue
    {
        [SerializeField] private tk2dTextMesh description = null;
        [SerializeField] private tk2dSprite sprite = null;


        public static Dialogue Show(string name, string description, string sprite)
        {
            var dialogue = ((GameObject)Instantiate(Resources.Load("UI/Dialogues/ArchievementDialogue"))).GetComponent<ArchievementDialogue>();

            dialogue.label.text = name;
            dialogue.description.text = description;
            dialogue.sprite.SetSprite(sprite);

            return dialogue;
        }

        /// <summary>
        /// Replaces the base grow-in easing with the prefab's Animation clip.
        /// </summary>
        protected override void Start()
        {
            base.GetComponent<Animation>().Play("ArchievementDialogueAnimation");
            StartCoroutine(CloseLater(10));
        }

        /// <summary>
        /// Guards Close, which the held keys call every frame and the timer calls once, so the
        /// close animation and destruction start only once.
        /// </summary>
        private bool closing = false;
        private void Update()
        {
            if(Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Escape))
                Close();
        }

        public override void Close()
        {
            if (!closing)
            {
                closing = true;
                base.GetComponent<Animation>().Play("ArchievementDialogueAnimationClose");
                StartCoroutine(DestroyGO(1));
            }
        }

        private IEnumerator DestroyGO(float time)
        {
            yield return new WaitForSeconds(time);
            Destroy(gameObject);
        }

        private IEnumerator CloseLater(float time)
        {
            yield return new WaitForSeconds(time);
            Close();
        }
    }
}
