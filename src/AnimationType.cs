namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// Indexes the game's animations: slots 0 to 3 hold the preset idles and slot 4 the custom
    /// walk.
    /// </summary>
    public enum AnimationType
    {
        Idle1 = 0,
        Idle2 = 1,
        Idle3 = 2,
        Idle4 = 3,
        Walk = 4
    }
}
