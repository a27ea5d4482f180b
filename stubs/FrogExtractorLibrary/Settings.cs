// Stand-in for the host extractor library (FrogExtractorLibrary): a school's settings.
using System;
using System.Collections.Generic;

namespace FrogExtractorLibrary.Settings
{
    /// <summary>
    /// One school: a new Guid, the plug-in's own settings by key, and the host's settings.
    /// </summary>
    public class School
    {
        public Guid Guid { get; } = Guid.NewGuid();
        public Dictionary<string, string> CustomSettings { get; } = new Dictionary<string, string>();
        public SchoolSettings Settings { get; } = new SchoolSettings();
    }

    public class SchoolSettings
    {
        public DocumentSettings Documents { get; } = new DocumentSettings();
        public BasicSettings Basic { get; } = new BasicSettings();
    }

    public class DocumentSettings
    {
        public bool ExtractWithNoStatus { get; set; }
    }

    public class BasicSettings
    {
        public UserSettings Users { get; } = new UserSettings();
    }

    public class UserSettings
    {
        public StudentSettings Students { get; } = new StudentSettings();
    }

    public class StudentSettings
    {
        public bool ContextualData { get; set; }
        public bool Email { get; set; }
    }

    /// <summary>
    /// A setting the plug-in asks the host to keep for each school, under its key.
    /// </summary>
    public class Custom
    {
        public Custom(string key)
        {
            Key = key;
        }

        public string Key { get; }
        public string Description { get; set; }
        public string Name { get; set; }
        public bool StoreEncrypted { get; set; }
        public Type DataType { get; set; }
        public string DefaultValue { get; set; }
    }
}
