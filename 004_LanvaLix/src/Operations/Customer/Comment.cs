/*
 * A dated comment whose ContentType says how its Content is to be read.
 */
using System;
using Newtonsoft.Json;

namespace LanvaLix.Operations.Customer
{
    public class Comment
    {
        public string Content { get; set; }

        public string ContentType { get; set; }

        public DateTime Updated { get; set; }
    }
}
