using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;


namespace Catch_A_Cold
{
    /// <summary>
    /// Defines a goal that the user can try to achieve.
    /// </summary>
    public class Award
    {
        /// <summary>
        /// Whether or not the award has been achieved.
        /// </summary>
        public bool Achieved;

        /// <summary>
        /// Name of this award as it appears on the awards page.
        /// </summary>
        public string Title;

        /// <summary>
        /// Description of this award as it appears on the awards page.
        /// </summary>
        public string Description;
    }
}
