namespace AnimationOrTween
{
    /// <summary>
    /// Whether the animation will enable the target game object.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// Nothing special will happen. Whatever animation is triggered will play forward.
        /// </summary>

        DoNothing = 0,

        /// <summary>
        /// If the object will be inactive, it will be enabled and the animation started as if it was already enabled, resulting in no visible jump.
        /// </summary>

        EnableThenPlay = 1,
    }
}
