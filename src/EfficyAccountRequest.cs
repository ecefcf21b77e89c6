/*
 * Describes a JSON request body that lists account record changes for a named database and
 * version, with Create and Delete as the operation values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BusinessClient
{
    public class EfficyAccountRequest
    {
        public const string Create = "Create";
        public const string Delete = "Delete";

        public string database { get; set; }
        public string version { get; set; }
        public List<record> records { get; set; }
    }

    public class record
    {
        public string table { get; set; }
        public string key { get; set; }
        public string operation { get; set; }
        public string user { get; set; }
        public string subject { get; set; }
        public DateTime date { get; set; }
    }
}
