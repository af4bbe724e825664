/*
 * Turns an id string into a DocumentRef, returning null when the id is null or empty.
 */
using System;

namespace LanvaLix
{
    public static class DocumentRefFactory
    {
        public static DocumentRef CreateOrDefault(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;
            return new DocumentRef(id);
        }
    }
}
