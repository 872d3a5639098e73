/*
 * Holds a legacy absence reason's integer id, set by the constructor and read through Id.
 */
using System.Collections.Generic;

namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    public class LegacyAbsenceReason
    {
        /// <summary>
        /// Readonly, so fixed once construction ends.
        /// </summary>
        private readonly int id;
        public int Id { get { return id; } }

        public LegacyAbsenceReason(Dictionary<Language, string> localizedAbsenceReasons, int id)
        {
            this.id = id;
        }
    }
}
