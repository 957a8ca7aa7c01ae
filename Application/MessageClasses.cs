/*
 * Generic status envelope with a list payload of T; IsSuccessful is true only when StatusId is
 * exactly 1, as in MessageClass.
 */
using System.Collections.Generic;

namespace Application
{
    public class MessageClasses<T>
    {
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public List<T> RecordResponseData { get; set; }
        public bool IsSuccessful
        {
            get { return StatusId == 1; }
        }
    }
}
