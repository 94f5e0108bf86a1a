namespace Assets.Code.GameLogic.UI.Settings
{
    public partial class Gameplay
    {
        /// <summary>
        /// String gameplay settings; the game keeps none yet.
        /// </summary>
        public enum S
        {
        }
    }
}
