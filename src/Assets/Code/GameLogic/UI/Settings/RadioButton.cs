using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    /// <summary>
    /// One option of a RadioButtonGroup: sits under the group's object, registers itself in the
    /// group when it wakes, and a click on its tk2dUIItem selects it there.
    /// </summary>
    public class RadioButton : MonoBehaviour
    {
        /// <summary>
        /// The mark shown while this option is checked.
        /// </summary>
        [SerializeField] protected GameObject _on;

        private RadioButtonGroup _group;

        private void Awake()
        {
            this._group = base.transform.parent.GetComponent<RadioButtonGroup>();
            this._group.Buttons.Add(this);
            this.UnCheck();
            this.GetComponent<tk2dUIItem>().OnClick += () => this._group.ClickedOn(this);
        }

        public virtual void Check()
        {
            this._on.SetActive(true);
        }

        public virtual void UnCheck()
        {
            this._on.SetActive(false);
        }
    }
}
