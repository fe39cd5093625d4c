/*
 * Keeps the whole lunch data set in memory as one LunchData object, which Open reads from an XML
 * file and Save writes back in full. The repositories read and change its lists through Data and
 * call Save after each change, so Open must run first; until then Data throws. Open also clears
 * TranslationManager and refills it from the file's translations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Repositories
{
    public class Setting
    {
        /// <summary>
        /// Stored as XML attributes of the setting element; SettingsRepository takes the first
        /// setting whose key matches.
        /// </summary>
        [XmlAttribute] public string Key { get; set; }
        [XmlAttribute] public string Value { get; set; }
    }

    public class Translation
    {
        [XmlAttribute] public string Key { get; set; }
        [XmlAttribute] public string Language { get; set; }
        /// <summary>
        /// XmlText puts the translated text in the element's content, while key and language stay
        /// attributes.
        /// </summary>
        [XmlText] public string Text { get; set; }
    }

    /// <summary>Everything the lunch program keeps: the content of its one data file.</summary>
    [XmlRoot("LunchData")]
    public class LunchData
    {
        public List<User> Users { get; set; } = new List<User>();
        /// <summary>The top departments; each holds its subdepartments.</summary>
        public List<Department> Departments { get; set; } = new List<Department>();
        public List<UserList> UserLists { get; set; } = new List<UserList>();
        public List<UserListMember> UserListMembers { get; set; } = new List<UserListMember>();
        public List<LunchSupplier> Suppliers { get; set; } = new List<LunchSupplier>();
        public List<Place> Places { get; set; } = new List<Place>();
        public List<Timetable> Timetables { get; set; } = new List<Timetable>();
        public List<Interval> Intervals { get; set; } = new List<Interval>();
        public List<TimetableInterval> TimetableIntervals { get; set; } = new List<TimetableInterval>();
        public List<LunchPlaceData> PlaceTimetables { get; set; } = new List<LunchPlaceData>();
        public List<LunchMenu> Menus { get; set; } = new List<LunchMenu>();
        public List<LunchSchedule> Schedules { get; set; } = new List<LunchSchedule>();
        public List<LunchUserSelectedMeal> Meals { get; set; } = new List<LunchUserSelectedMeal>();
        public List<Setting> Settings { get; set; } = new List<Setting>();
        public List<Translation> Translations { get; set; } = new List<Translation>();
    }

    /// <summary>
    /// The data file behind the repositories: read by Open, written back by Save after each change.
    /// </summary>
    public static class DataStore
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(LunchData));
        /// <summary>
        /// Null until the first Open succeeds; a failed Open leaves the earlier data and FileName
        /// in place, because both are set only after deserialization returns.
        /// </summary>
        private static LunchData data;

        public static string FileName { get; private set; }

        public static LunchData Data
        {
            get
            {
                if (data == null)
                    throw new InvalidOperationException("No lunch data file is open.");
                return data;
            }
        }

        public static void Open(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                data = (LunchData)serializer.Deserialize(stream);
            }
            FileName = fileName;
            TranslationManager.Clear();
            foreach (Translation t in data.Translations)
            {
                TranslationManager.Add(t.Key, t.Language, t.Text);
            }
        }

        public static void Save()
        {
            // Serializes into a side file first, so a failure while serializing leaves the
            // existing data file untouched; only a complete file is copied over it.
            string temporary = FileName + ".tmp";
            using (FileStream stream = File.Create(temporary))
            {
                serializer.Serialize(stream, Data);
            }
            File.Copy(temporary, FileName, true);
            File.Delete(temporary);
        }

        /// <summary>
        /// Gives one more than the largest id, so ids 3 and 7 yield 8 and an empty list yields 1;
        /// gaps left by removals are not reused.
        /// </summary>
        public static int NextId<T>(IEnumerable<T> items, Func<T, int> id)
        {
            return items.Select(id).DefaultIfEmpty(0).Max() + 1;
        }
    }
}
