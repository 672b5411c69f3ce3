// Stand-in for the DropNet client library's models (DropNet.Models; the library is not served):
// only the members the add-in reads.
using System;
using System.Collections.Generic;

namespace DropNet.Models
{
    public class UserLogin
    {
        public string Token { get; set; }
        public string Secret { get; set; }
    }

    public class MetaData
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Is_Dir { get; set; }
        public bool Is_Deleted { get; set; }
        public DateTime ModifiedDate { get; set; }
        public List<MetaData> Contents { get; set; }
    }

    public class QuotaInfo
    {
        public long quota { get; set; }
        public long normal { get; set; }
        public long shared { get; set; }
    }

    public class AccountInfo
    {
        public string email { get; set; }
        public long uid { get; set; }
        public QuotaInfo quota_info { get; set; }
    }

    public class ChunkedUpload
    {
        public string UploadId { get; set; }
        public long Offset { get; set; }
    }

    public class ShareResponse
    {
        public string Url { get; set; }
    }
}
