namespace Example
{
    /// <summary>The map scenes and the prefabs of the world: creatures, foods, actions.</summary>
    public static class Maps
    {
        public static void Register()
        {
        }
    }
}
