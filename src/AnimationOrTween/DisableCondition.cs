namespace AnimationOrTween
{
    /// <summary>
    /// Whether the animation will disable the game object or not.
    /// </summary>

	public enum DisableCondition
	{
        /// <summary>
        /// Animation will play in reverse mode first, and the object will be disabled when the time gets to 0.
        /// If the animation could not play in reverse because it is not animated, then it is ignored.
        /// </summary>

		DisableAfterReverse = -1,

        /// <summary>
        /// The object will never be disabled in the script.
        /// </summary>

		DoNotDisable = 0,

        /// <summary>
        /// The animation will play forward first, and the object will be disabled after the time reaches the full duration.
        /// </summary>

		DisableAfterForward = 1
	}
}
