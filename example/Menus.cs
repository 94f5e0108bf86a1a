namespace Example
{
    /// <summary>The menu scenes and the UI prefabs.</summary>
    public static class Menus
    {
        public static void Register()
        {
        }
    }
}
