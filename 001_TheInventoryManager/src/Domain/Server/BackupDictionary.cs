/*
 * Gathers the account's dictionary lists into one object under an account number: colours,
 * conditions, extents, notes, SOC items, section items, inspection item, note and type
 * dictionaries, and basic text entries. Each list holds plain entry objects that link back to
 * their dictionary through a DictionaryId field. Unlike DictionaryData, it also carries the
 * inspection type list and the account number.
 */
using System.Collections.Generic;

namespace TheInventoryManager.Domain.Server
{
    public class BackupDictionary
    {
        public int AccountNumber { get; set; }

        public List<DictionaryColour> DictionaryColours { get; set; }
        public List<DictionaryCondition> DictionaryConditions { get; set; }
        public List<DictionaryExtent> DictionaryExtents { get; set; }
        public List<DictionaryNote> DictionaryNotes { get; set; }

        public List<DictionarySOCitem> DictionarySOCitems { get; set; }
        public List<DictionarySectionItem> DictionarySectionItems { get; set; }
        public List<InspectionItemDictionary> InspectionItemDictionarys { get; set; }
        public List<InspectionNotesDictionary> InspectionNotesDictionarys { get; set; }
        public List<InspectionTypeDictionary> InspectionTypeDictionarys { get; set; }
        public List<BasicDictionary> BasicDictionarys { get; set; }


        /// <summary>
        /// Starts every list empty rather than null, so callers can add to or enumerate any list at
        /// once; AccountNumber stays 0 until it is set.
        /// </summary>
        public BackupDictionary()
        {
            DictionaryColours = new List<DictionaryColour>();
            DictionaryConditions = new List<DictionaryCondition>();
            DictionaryExtents = new List<DictionaryExtent>();
            DictionaryNotes = new List<DictionaryNote>();
            DictionarySOCitems = new List<DictionarySOCitem>();
            DictionarySectionItems = new List<DictionarySectionItem>();
            InspectionItemDictionarys = new List<InspectionItemDictionary>();
            InspectionNotesDictionarys = new List<InspectionNotesDictionary>();
            InspectionTypeDictionarys = new List<InspectionTypeDictionary>();
            BasicDictionarys = new List<BasicDictionary>();
        }
    }
}
