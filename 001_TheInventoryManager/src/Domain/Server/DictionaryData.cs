/*
 * Holds one set of dictionary lists: basic entries, colours, conditions, extents, notes, section
 * items, SOC items, and inspection item and note dictionaries. It matches BackupDictionary except
 * that it has no account number and no inspection type list, so code moving data between the two
 * must handle those members separately.
 */
using System.Collections.Generic;

namespace TheInventoryManager.Domain.Server
{
        public class DictionaryData
        {
            public List<BasicDictionary> BasicDictionarys { get; set; }
            public List<DictionaryColour> DictionaryColours { get; set; }
            public List<DictionaryCondition> DictionaryConditions { get; set; }
            public List<DictionaryExtent> DictionaryExtents { get; set; }
            public List<DictionaryNote> DictionaryNotes { get; set; }
            public List<DictionarySectionItem> DictionarySectionItems { get; set; }
            public List<DictionarySOCitem> DictionarySOCitems { get; set; }
            public List<InspectionItemDictionary> InspectionItemDictionarys { get; set; }
            public List<InspectionNotesDictionary> InspectionNotesDictionarys { get; set; }

            /// <summary>
            /// Creates each of the nine lists empty, so an instance with no data still has non-null
            /// lists that can be enumerated or added to without checks.
            /// </summary>
            public DictionaryData()
            {
                BasicDictionarys = new List<BasicDictionary>();
                DictionaryColours = new List<DictionaryColour>();
                DictionaryConditions = new List<DictionaryCondition>();
                DictionaryExtents = new List<DictionaryExtent>();
                DictionaryNotes = new List<DictionaryNote>();
                DictionarySectionItems = new List<DictionarySectionItem>();
                DictionarySOCitems = new List<DictionarySOCitem>();
                InspectionItemDictionarys = new List<InspectionItemDictionary>();
                InspectionNotesDictionarys = new List<InspectionNotesDictionary>();
            }
        }
    
}
