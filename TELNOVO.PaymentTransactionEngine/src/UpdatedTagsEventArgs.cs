using System;
using System.Collections.Generic;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Raised by TagsObject whenever a tag changes; carries the tag list.
    /// </summary>
    public class UpdatedTagsEventArgs : EventArgs
    {
        private List<TagsObject.TagItem> _tags;

        public UpdatedTagsEventArgs(List<TagsObject.TagItem> tags)
        {
            _tags = tags;
        }

        public List<TagsObject.TagItem> Tags { get { return _tags; } }
    }
}
