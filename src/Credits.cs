/*
 * Shows a full-window scrolling list of credits that starts again from the beginning each time it
 * finishes, and returns to the previous view on Escape. Keys count only while the view is active
 * and only after a key release has set DataRepository.keyWasUp.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    public class Credits : IView
    {
        bool active;
        string id;
        IList<IViewObject> viewObjects = new List<IViewObject>();

        public bool Active
        {
            get { return this.active; }
        }

        public IList<IViewObject> ViewObjects
        {
            get { return this.viewObjects; }
        }

        public string ID
        {
            get { return this.id; }
        }

        public Credits(string id)
        {
            this.id = id;
            
            ScrollingTextbox scrolli = new ScrollingTextbox(0, 0, DataRepository.windowWidth, DataRepository.windowHeight, new string[] { "Programmierung", "nightowl42", "", "Scripting", "nightowl42", "", "Grafiken", "pixelfox", "nightowl42" });
            scrolli.OnScrollingFinished += new Events.EmptyEventHandler(OnScrollingFinished);
            viewObjects.Add(scrolli);

            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        /// <summary>
        /// viewObjects[0] is the scrolling textbox, the only object added in the constructor, so
        /// the credits loop without end.
        /// </summary>
        private void OnScrollingFinished()
        {
            ((ScrollingTextbox)viewObjects[0]).ResetScrolling();
        }

        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (Active)
            {
                if (DataRepository.keyWasUp)
                {
                    // keyWasUp is cleared before going back, so the held key is not picked up
                    // again by a view that checks this flag.
                    if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
                    {
                        DataRepository.keyWasUp = false;
                        DataRepository.views.GoBackInHistory();
                    }
                }
            }
        }

        public void Activate()
        {
            this.active = true;
        }

        public void Disactivate()
        {
            this.active = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (IViewObject viewObject in viewObjects)
            {
                viewObject.Draw(spriteBatch);
            }
        }
    }
}
