// Stand-in for XInputDotNetPure.GamePad and PlayerIndex (XInput.NET plug-in): there is no pad, so
// vibration goes nowhere.
namespace XInputDotNetPure
{
    public static class GamePad
    {
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
        }
    }

    public enum PlayerIndex
    {
        One = 0
    }
}
