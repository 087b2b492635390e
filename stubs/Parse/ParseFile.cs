// Stand-in for the Parse SDK (Parse.ParseFile): a file held on the server, known by its address.
using System;

namespace Parse
{
    public class ParseFile
    {
        public Uri Url { get; private set; }
    }
}
