using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues.ServerSelect
{
    /// <summary>
    /// The list of servers to join; keeps which row is selected and highlights it.
    /// </summary>
    public class ServerList : MonoBehaviour
    {
        private static readonly Color SelectedColor = new Color(0.6f, 0.85f, 1f, 1f);
        private static readonly Color UnselectedColor = Color.white;

        private ServerSelectItem _selected;

        /// <summary>
        /// Setting it moves the highlight from the previous row to the new one.
        /// </summary>
        public ServerSelectItem Selected
        {
            get { return this._selected; }
            set
            {
                if (this._selected != null && this._selected.Background != null)
                    this._selected.Background.color = UnselectedColor;
                this._selected = value;
                if (value != null && value.Background != null)
                    value.Background.color = SelectedColor;
            }
        }
    }
}
