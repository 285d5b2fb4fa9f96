using System;

namespace VELTEVEX.Connect.Core.Models.Enum
{
    /// <summary>
    /// Enum representing different resource types used by LocalizedResource
    /// </summary>
    public enum LocalizedResourceType
    {
        /// <summary>
        /// No explicit values, so members count up from JSON = 0; inserting or reordering members
        /// changes the numbers of every later member and the meaning of any value already stored.
        /// </summary>
        JSON,
        String,
        Binary,
        Image,
        Video,
        Title,
        Html
    }
}
