/*
 * Plain data that pairs a report title with a list of named templates.
 */
using System.Collections.Generic;

namespace TheInventoryManager.Views.NewReport
{
    public class Template
    {
        public string Title { get; set; }
        /// <summary>
        /// Starts as null, so callers must assign a list before adding entries.
        /// </summary>
        public List<Templates> Templates { get; set; }
    }
    public class Templates
    {
        public string TemplateName { get; set; }
    }
}
