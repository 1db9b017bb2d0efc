using System;

namespace Fusion.Social
{
    /// <summary>
    /// Represents Achievement.
    /// </summary>
    public class Achievement
    {
        /// <summary>
        /// Ids of the game's achievements (DBAchievement.Id) by name.
        /// </summary>
        public static class AchievementID
        {
            /// <summary>
            /// Numeric database ids. They are separate from the string Id below, which is the cloud
            /// key.
            /// </summary>
            public const int JustPosing = 24, PaintIt = 26, WannaSellIt = 27;
        }

        /// <summary>
        /// Gets or sets the achievement ID. Achievement ID is the key that identifies achievement on the cloud.
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the progress of acheivement. The value should be between 0 and 100.
        /// If <see cref="IsCompleted"/> is set to <c>true</c> then whatever value in this property will be set to 100 by the system automatically.
        /// </summary>
        /// <value>The progress.</value>
        public double Progress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the achievement is completed. Only completed achievements we be reported to the cloud when
        /// <see cref="SocialManager.ReportAchievements"/> method is called.
        /// </summary>
        /// <value><c>true</c> if is completed; otherwise, <c>false</c>.</value>
        public bool IsCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is hidden. Hidden achievements are not visible to the user until they are completed.
        /// </summary>
        /// <value><c>true</c> if is hidden; otherwise, <c>false</c>.</value>
        public bool IsHidden { get; set; }

        /// <summary>
        /// An empty finalizer still puts every instance through finalization before its memory is
        /// reclaimed.
        /// </summary>
        ~Achievement()
        {
        }
    }
}
