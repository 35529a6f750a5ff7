/*
 * Switches dfGUIManager instances on or off in bulk; disable() without arguments turns off the
 * active managers and returns them so enable() can restore that same set.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.LORVARELGame {
    public static class DFGuiUtil {
        /// <summary>
        /// Copies ActiveManagers into a new list on each access, so a returned list does not track
        /// later changes.
        /// </summary>
        public static List<dfGUIManager> managers {
            get { return dfGUIManager.ActiveManagers.ToList(); }
        }

        public static void setEnabled(IList<dfGUIManager> managers, bool enabled) {
            for (int i = 0; i < managers.Count; ++i)
                managers[i].enabled = enabled;
        }

        public static void enable(IList<dfGUIManager> managers) { setEnabled(managers, true); }

        public static void disable(IList<dfGUIManager> managers) { setEnabled(managers, false); }

        /* Disables all currently enabled dfGUIManagers and remembers them by returning them
         * from the method. */
        public static List<dfGUIManager> disable() {
            var managers = DFGuiUtil.managers;
            setEnabled(managers, false);
            return managers;
        }
    }
}
