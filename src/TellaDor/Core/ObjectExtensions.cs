namespace TellaDor.Core
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Null check that also treats a destroyed engine object as null.
        /// </summary>
        public static bool IsNotNull(this object obj)
        {
            if (obj is UnityEngine.Object engineObject)
            {
                return engineObject != null;
            }

            return obj != null;
        }
    }
}
