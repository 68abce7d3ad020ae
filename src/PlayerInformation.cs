/*
 * Shows the player's stats in a Textbox of seven template lines. The Textbox replaces their %...%
 * placeholders on every draw. The shorter constructor turns low-life highlighting on.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    public class PlayerInformation : IViewObject
    {
        Textbox textbox;

        public PlayerInformation(int x, int y, int width, int height) : this(x, y, width, height, true) { }

        public PlayerInformation(int x, int y, int width, int height, bool highlightLowLife)
        {
            // highlightLowLife is handed on to the Textbox, which highlights the life line when it
            // is low.
            textbox = new Textbox(x, y, width, height, new string[] {"MP: %mp%/%maxmp%", "Leben: %leben%/%maxleben%", "Gold: %gold%",
                                                                     "EXP: %exp%", "Level: %level%", "Skill:  %skill%", "Name: %name%" }, highlightLowLife);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            textbox.Draw(spriteBatch);
        }
    }
}
