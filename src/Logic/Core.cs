/*
 * Writes one audit row per call, with a fresh GUID as its key, the server's local time as
 * createdAt and the event text in Portuguese, English, French and Spanish.
 */
using System;

namespace TimeTrackLogic.Logic
{
    public static class Core
    {
        public static void addSystemAudit(string idSystemEvent, string textPT, string textEN, string textFR, string textES, string idUser, string origin)
        {
            DbMethods.Execute("INSERT INTO SystemAudit (idSystemAudit, idSystemEvent, textPT, textEN, textFR, textES, idUser, origin, createdAt) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                Guid.NewGuid().ToString(), idSystemEvent, textPT, textEN, textFR, textES, idUser, origin, DateTime.Now);
        }
    }
}
