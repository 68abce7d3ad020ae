using System;
using System.Collections.Generic;
using System.Linq;

namespace Tesneha
{
    /// <summary>
    /// Holds every screen by unique ID and a history of IDs that were made active, so the previous
    /// screen can be restored; at most one view is active after any activation call.
    /// </summary>
    public class ViewCollection
    {
        /// <summary>
        /// IDs are unique here, enforced by AddView and relied on by GetViewByID, which returns the
        /// first match.
        /// </summary>
        private IList<IView> views = new List<IView>();
        /// <summary>
        /// The last entry is the current view; entries are IDs, not views, so a view swapped in by
        /// SetView is still found when going back.
        /// </summary>
        private IList<string> history = new List<string>();

        /// <summary>
        /// Returns with the view with the given ID
        /// </summary>
        /// <param name="viewID">The ID of the View to return</param>
        /// <returns>The View</returns>
        public IView this[string viewID]
        {
            get
            {
                try
                {
                    return GetViewByID(viewID);
                }catch(Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the first view whose Active flag is set, or null when none is, for example after
        /// DisactivateAll or before any activation.
        /// </summary>
        public IView ActiveView
        {
            get
            {
                foreach (IView v in this.views)
                {
                    if(v.Active)
                        return v;
                }
                return null;
            }
        }


        /// <summary>
        /// Returns with the view with the given ID
        /// </summary>
        /// <param name="viewID">The ID of the View to return</param>
        /// <returns>The View</returns>
        public IView GetViewByID(string viewID)
        {

            foreach (IView v in this.views)
            {
                if (v.ID == viewID)
                {
                    return v;
                }
            }
            // Lookups by an unknown ID always throw rather than returning null, so callers needing
            // a soft check use ViewIdExists.
            throw new ArgumentException("Es existiert kein View mit dieser ID!");
        }


        /// <summary>
        /// Checks if a view with the given ID exists
        /// </summary>
        /// <param name="viewID">The ID of the View to return</param>
        /// <returns>True, if the view exists, otherwise false.</returns>
        public bool ViewIdExists(string viewID)
        {
            foreach (IView v in this.views)
            {
                if (v.ID == viewID)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Erstellt eine neue ViewCollection
        /// </summary>
        public ViewCollection()
        {

        }


        /// <summary>
        /// Setzt einen bestimmten View als aktiv
        /// </summary>
        /// <param name="v">Der View, der aktiv werden soll</param>
        public void SetViewAsActive(IView v)
        {
            if (this.views.Contains(v))
            {
                // Activation happens before the history entry is written, so a throw from Activate
                // or Disactivate leaves the history unchanged.
                this.SetViewAsActiveWithoutHistory(v);
                // Activating the same view twice records it twice, so going back may stay on the
                // same screen for one step.
                this.history.Add(v.ID);
            }
            else
            {
                throw new ArgumentException("Es existiert kein solcher View!");
            }
        }


        /// <summary>
        /// Setzt einen bestimmten View als aktiv, trägt ihn aber nicht in den Verlauf ein.
        /// </summary>
        /// <param name="v">Der View, der aktiv werden soll</param>
        private void SetViewAsActiveWithoutHistory(IView v)
        {
            if (this.views.Contains(v))
            {
                // Every other view is deactivated on each switch, keeping at most one active view.
                foreach (IView v2 in this.views)
                {
                    if (v2 == v)
                    {
                        v2.Activate();
                    }
                    else
                    {
                        v2.Disactivate();
                    }
                }
            }
            else
            {
                throw new ArgumentException("Es existiert kein solcher View!");
            }
        }


        /// <summary>
        /// Setzt einen bestimmten View als aktiv
        /// </summary>
        /// <param name="viewID">Die ID des Views, der aktiv werden soll</param>
        public void SetViewAsActive(string viewID)
        {
            try
            {
                this.SetViewAsActive(this.GetViewByID(viewID));
            }catch(Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Setzt einen bestimmten View als aktiv, trägt ihn aber nicht in den Verlauf ein.
        /// </summary>
        /// <param name="viewID">Die ID des Views, der aktiv werden soll</param>
        private void SetViewAsActiveWithoutHistory(string viewID)
        {
            try
            {
                this.SetViewAsActiveWithoutHistory(this.GetViewByID(viewID));
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Setzt den verlauf des geöffneten Fensters um ein Schritt zurück
        /// </summary>
        public void GoBackInHistory()
        {
            // With one entry or none there is nothing to return to, so the current screen is kept.
            if (this.history.Count <= 1)
                return;
            // Drops the current screen, then activates the new last entry without recording it
            // again, which would otherwise re-grow the history.
            this.history.RemoveAt(this.history.Count - 1);
            SetViewAsActiveWithoutHistory(this.history.Last());
        }


        /// <summary>
        /// Löscht den Verlauf der Fenster
        /// </summary>
        public void ClearHistory()
        {
            // The currently active view stays active; only the back path is forgotten.
            this.history.Clear();
        }


        /// <summary>
        /// Fügt einen neuen Fenster hinzu
        /// </summary>
        /// <param name="v">Der hinzuzufügende Fenster</param>
        public void AddView(IView v)
        {
            if (this.ViewIdExists(v.ID))
            {
                throw new ArgumentException("Es existiert bereits ein View mit dieser ID!");
            }
            // New views always start inactive so adding never changes which screen is shown.
            v.Disactivate();
            this.views.Add(v);
        }


        /// <summary>
        /// Überschreibt einen existierenden Fenster
        /// </summary>
        /// <param name="v">Der überschreibende Fenster</param>
        public void SetView(IView v)
        {
            if (!this.ViewIdExists(v.ID))
            {
                throw new ArgumentException("Es existiert kein View mit dieser ID!");
            }
            // The replacement starts inactive even if the old view was active, so no view may be
            // active until the next activation.
            v.Disactivate();
            this.views.Remove(this.GetViewByID(v.ID));
            this.views.Add(v);
        }

        /// <summary>
        /// Deaktiviert alle Views
        /// </summary>
        public void DisactivateAll()
        {
            foreach(IView v in this.views)
            {
                v.Disactivate();
            }
        }
    }
}
