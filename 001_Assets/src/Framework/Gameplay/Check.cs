using System;

namespace DesignByContract
{
    /// <summary>
    /// Design by contract checks: a broken precondition throws.
    /// </summary>
    public static class Check
    {
        public static void Require(bool assertion, string message)
        {
            if (!assertion)
            {
                throw new InvalidOperationException("Precondition failed: " + message);
            }
        }
    }
}
