using UnityEngine;

namespace Fusion.Social
{
    /// <summary>
    /// Immutable object that describes meta information about an achievement.
    /// </summary>
    public class AchievementDescription
    {
        /// <summary>
        /// Gets or sets the achievement's ID. This ID acts as key in the user's cloud.
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the achievement.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the completed description. This description will be displayed if the achievement is already completed.
        /// </summary>
        /// <value>The completed description.</value>
        public string AchievedDescription { get; set; }

        /// <summary>
        /// Gets or sets the incompleted description. This description will be displayed if the achievement hasn't been completed yet.
        /// </summary>
        /// <value>The incompleted description.</value>
        public string UnachievedDescription { get; set; }

        /// <summary>
        /// Gets or sets the image that visualy identifies the achievement.
        /// </summary>
        /// <value>The image.</value>
        public Texture2D Image { get; set; }

        /// <summary>
        /// Gets or sets the points that is awarded if the achievement is completed.
        /// </summary>
        /// <value>The points.</value>
        public long Points { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AchievementDescription"/> is hidden.
        /// </summary>
        /// <value><c>true</c> if is hidden; otherwise, <c>false</c>.</value>
        public bool IsHidden { get; set; }

        /// <summary>
        /// An empty finalizer still puts every instance through finalization before its memory is
        /// reclaimed.
        /// </summary>
        ~AchievementDescription()
        {
        }
    }
}
