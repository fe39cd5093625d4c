/*
 * Collects, per user, the intervals each reader uses under each function and alternative-function
 * pair, then turns them into a group of structures and gives equal groups the same id. Add files
 * each interval tuple under its (function, alternative function) key and reader id, skipping
 * duplicates. GetUserGroupId sorts those lists, builds one Structure per reader and either matches
 * a stored group or appends a new one. NewUser must be called between users so the next one starts
 * empty, while Groups and MaxIntervals carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRia.Controllers
{
    /// <summary>
    /// Optimize intervals
    /// </summary>

    internal class OptFunctions : Dictionary<Tuple<int, int>, OptReaders>
    {	
 
    }

    internal class OptReaders : Dictionary<int, OptIntervals>
    {
        
    }

    /// <summary>
    /// Each tuple holds interval id, function, alternative function, interval function and outputs
    /// override, in that order, as built in Add.
    /// </summary>
    internal class OptIntervals : List<Tuple<int, int, int, int, int>>
    {

    }

    internal class Structure
    {
        public int ReaderFrom = 0;
        public int ReaderTo = 0;
        public int Function = 0;
        public int AlternativeFunction = 0;
        public int Group = 0;

        public List<Tuple<int, int, int, int, int>> IntervalIds = new List<Tuple<int, int, int, int, int>>();

        /// <summary>
        /// Compares reader range, both functions and the interval tuples as a set: counts must
        /// match and every tuple here must occur in the other list, so order does not matter; Group
        /// is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            Structure s = (Structure)obj;
            bool arr_equal = false;
            if (IntervalIds.Count == s.IntervalIds.Count) {
                foreach(var id in this.IntervalIds) {
                    if (!s.IntervalIds.Contains(id)) return false;
                }
                arr_equal = true;
            }
            return ReaderFrom == s.ReaderFrom && ReaderTo == s.ReaderTo && Function == s.Function && AlternativeFunction == s.AlternativeFunction && arr_equal;
        }

        public override string ToString()
        {
            string ids = "[";
            // A tuple (5, 2, 3, 1, 0) is written as "5[2|3|1|0], ".
            foreach (var id in this.IntervalIds) ids += id.Item1 + "[" + id.Item2 + "|" + id.Item3 + "|" + id.Item4 + "|" + id.Item5 + "], ";
            return "Group: " + this.Group + ", ReaderFrom: " + this.ReaderFrom + ", ReaderTo: " + this.ReaderTo + ", Function: " + this.Function + ", AlternativeFunction: " + this.AlternativeFunction + ", Intervals: " + ids + "]";
        }
    }

    internal class StructureGroup
    {
        public int Id;
        public List<Structure> Structures;

        /// <summary>
        /// Two groups are equal when they hold the same number of structures and each structure
        /// here has an equal one in the other group.
        /// </summary>
        public override bool Equals(object obj)
        {
            StructureGroup sg = (StructureGroup)obj;
            if (this.Structures.Count != sg.Structures.Count) return false;
            foreach (var st in this.Structures)
            {
                bool equal = false;
                foreach (var stt   in sg.Structures)
                {
                    if (st.Equals(stt))
                    {
                        equal = true;
                        break;
                    }
                }
                if (!equal) return false;
            }
            return true;
        }

        /// <summary>
        /// Stamps the id on every member structure so GetAllStructures output carries its group.
        /// </summary>
        public void SetGroupId(int gid)
        {
            this.Id = gid;
            foreach( var st in this.Structures)
            {
                st.Group = gid;
            }
        }
    }

    internal class StructureOptimizer
    {

        private OptFunctions Functions = new OptFunctions();
        /// <summary>
        /// Largest interval list length seen in any Optimize call; NewUser does not reset it.
        /// </summary>
        private int MaxIntervals = 0;

        public List <StructureGroup> Groups = new List<StructureGroup>();

        /// <summary>
        /// For example, Add(0, 5, 2, 3, 1, 0) stores (5, 2, 3, 1, 0) under key (2, 3) and reader 0,
        /// creating both levels on first use.
        /// </summary>
        public void Add(int readerId, int intervalId, int function, int alternativeFunction, int intervalFunction, int outputsOverride)
        {

            var key = Tuple.Create(function, alternativeFunction);
            
            OptReaders functionReaders;
            if (Functions.ContainsKey(key))
            {
                functionReaders = Functions[key];
            } else
            {
                functionReaders = new OptReaders();
                Functions.Add(key, functionReaders);
            }

            OptIntervals readerIntervals;
            if (functionReaders.ContainsKey(readerId))
            {
                readerIntervals = functionReaders[readerId];
            } else  {
                readerIntervals = new OptIntervals();
                functionReaders.Add(readerId, readerIntervals);
            }

            var intervalKey = Tuple.Create(intervalId, function, alternativeFunction, intervalFunction, outputsOverride);
            // Repeated Add calls with identical arguments leave one entry, which keeps the count
            // test in Structure.Equals meaningful.
            if (!readerIntervals.Contains(intervalKey))
            {
                readerIntervals.Add(intervalKey);
            }

        }

        public void Optimize()
        {
            Functions.OrderBy(pair => pair.Value);
            foreach (KeyValuePair<Tuple<int, int>, OptReaders> functionReadersPair in Functions)
            {
                functionReadersPair.Value.OrderBy(pair => pair.Value);
                foreach (KeyValuePair<int, OptIntervals> readerIntervalsPair in functionReadersPair.Value)
                {
                    // Tuples sort item by item, so (5, ...) comes before (7, ...) and ties fall to
                    // the next item.
                    readerIntervalsPair.Value.Sort();
                    // Lists are sorted in place here, so GetUserGroupId reads them already sorted.
                    if (readerIntervalsPair.Value.Count > MaxIntervals) MaxIntervals = readerIntervalsPair.Value.Count;
                }
            } 
        }

        public int GetUserGroupId()
        {
            List<Structure> structures = new List<Structure>();
            Optimize();
            foreach (KeyValuePair<Tuple<int, int>, OptReaders> functionReadersPair in Functions)
            {
                functionReadersPair.Value.OrderBy(pair => pair.Value);
                foreach (KeyValuePair<int, OptIntervals> readerIntervalsPair in functionReadersPair.Value)
                {
                    Structure s = new Structure();
                    s.ReaderFrom = readerIntervalsPair.Key;
                    s.ReaderTo = s.ReaderFrom;
                    // Reader id 0 is turned into the range 1 to 16.
                    if (s.ReaderFrom == 0)
                    {
                        s.ReaderFrom = 1;
                        s.ReaderTo = 16;
                    }
                    s.Function = functionReadersPair.Key.Item1;
                    s.AlternativeFunction = functionReadersPair.Key.Item2;
                    // The structure keeps a reference to this list; NewUser replaces the whole
                    // collection rather than clearing it, so stored groups keep their intervals.
                    s.IntervalIds = readerIntervalsPair.Value;
                    structures.Add(s);
                }
            }

            StructureGroup sg = new StructureGroup();
            sg.Structures = structures;

            bool sg_exist = false;
            int sg_id = 0;
            foreach (var eg in this.Groups)
            {
                // When a stored group matches, its id is returned and the new group is dropped,
                // leaving its structures with Group 0.
                if (eg.Equals(sg))
                {
                    sg_exist = true;
                    sg_id = eg.Id;
                    break;
                }
            }
            if (!sg_exist)
            {
                // Groups are only appended here, so ids run 1, 2, 3 in order of first appearance.
                sg_id = this.Groups.Count + 1;
                sg.SetGroupId(sg_id);
                this.Groups.Add(sg);
            }
            return sg_id;
        }

        public List<Structure> GetAllStructures()
        {
            List<Structure> structures = new List<Structure>();
            foreach (StructureGroup group in this.Groups)
            {
                structures.AddRange(group.Structures);
            }
            return structures;
        }

        public void NewUser()
        { 
            // Groups and MaxIntervals are kept, so later users can match groups built for earlier
            // ones.
            this.Functions = new OptFunctions();
        }

        public int GetMaxIntervals( )
        {
            return this.MaxIntervals;
        }
    }

   
}
