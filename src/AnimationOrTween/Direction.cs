namespace AnimationOrTween
{
    /// <summary>
    /// Animated state, in terms of the toggle functionality.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Animating the 'reverse' direction: from 1 to 0.
        /// </summary>

        Reverse = -1,

        /// <summary>
        /// Toggling the state will result in a similar-speed playback, no matter the current value.
        /// </summary>

        Toggle = 0,

        /// <summary>
        /// Animating the 'forward' direction: from 0 to 1.
        /// </summary>

        Forward = 1,
    }
}
