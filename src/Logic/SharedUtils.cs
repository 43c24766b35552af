using System;

namespace time.track.logic
{
    public static class SharedUtils
    {
        // The last moment of the given day.
        public static DateTime GetEndDay(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }
    }
}
