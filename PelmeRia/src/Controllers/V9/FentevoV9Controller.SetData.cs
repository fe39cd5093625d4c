/*
 * Builds a V9 controller's access data from users, time intervals, automatic functions, holidays
 * and offline commands, packs it into byte tables through the _Definitions record layouts, and
 * uploads it. Users are tagged and encoded into card and name records while a StructureOptimizer
 * collects each user's reader and interval rows into groups. Offline commands and automatic
 * functions are then fed to the same optimizer. The resulting structures, the validation
 * structures and the automatic-function records all index into one shared time-record list, whose
 * entries are 1-based positions in the final interval list. The device upload starts only after
 * every buffer is built, and each table is cleared and rewritten in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// Changes its inputs: users get BindId and may get AntiPassBackStatus, and the list is
        /// sorted in place. Intervals with macros get their function fields rewritten, and offline
        /// commands receive GroupNumber. A mismatch between the configured and connected controller
        /// types throws before any device write, but after bind IDs, the card mask and the sort
        /// have been applied.
        /// </summary>
        public void SetData(List<PelmeRiaUser> users, Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals, List<PelmeRiaAutomaticFunction> automaticFunctions, List<PelmeRiaHoliday> holidays, List<PelmeRiaOfflineCommand> offlineCommands, bool reset, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = true)
        {
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_InData, "IN for " + DeviceName, "SetData", DeviceId, 3, null);

            // Bind user IDs

            ushort bindId = 0;
            // Users who share a positive ReferenceId get a common BindId, numbered from 1 per
            // shared group. For ReferenceIds 7,7,9,12,12 the two 7s get BindId 1 and the two 12s
            // get 2, while 9 and users with ReferenceId 0 keep their existing BindId. Take(65535)
            // keeps the ushort counter from wrapping.
            foreach (var g in users.Where(u => u.ReferenceId > 0).GroupBy(u => u.ReferenceId).Where(g => g.Count() > 1).Take(65535))
            {
                bindId++;
                foreach (var u in g)
                {
                    u.BindId = bindId;
                }
            }

            var set = GetSettings(false, 0);
            string idLength = set.Get("IdLng", true);
            // A missing or "3" IdLng setting limits card numbers to 24 bits; any other value keeps
            // 32 bits. With the 24-bit mask, card 20000000 is stored as 20000000 & 0xFFFFFF =
            // 3222784.
            CardMask = (string.IsNullOrEmpty(idLength) || idLength == "3") ? (UInt32)16777215 : (UInt32)4294967295; //0xffffffff;

            // The sort runs before records are built, so card records, name records and the saved
            // validation offsets all follow this order.
            users.Sort(CompareUsersByCard);

            int maxIntervals = 0;

            // Each validations entry holds the user id, the user record offset from
            // DefUsers.GetOffset(), 0, and the validation definition number that user belongs to.
            List<Tuple<int, int, int, int>> validations = new List<Tuple<int, int, int, int>>();
            // SequenceEqualComparer compares lists by content, so users whose sorted validation
            // interval ids match share one definition number and later one validation structure.
            Dictionary<List<int>, int> validationDefs = new Dictionary<List<int>, int>(new SequenceEqualComparer<int>());


            // Sanity check - make sure configured controller type matches what is connected.

            if (configuredControllerDescriptor.controllerType != connectedControllerType)
            {
                Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Failed, "SetData failed, configured controller type (" + controllerType + ") does not match connected controller type (" + connectedControllerType + ").", "SetData", DeviceId, 1, null);
                throw new Exception("SetData failed, configured controller type (" + controllerType + ") does not match connected controller type (" + connectedControllerType + ").");
            }

            // Write users

            int userRecordSize = 32;
            StructureOptimizer opt = new StructureOptimizer();
            List<Structure> structures = new List<Structure>();
            uint activeUsers = 1;

            bool apb = false;
            // Anti-pass-back is on if either path setting is not "0". A reset combined with a
            // PathResetClear other than "0" turns it off, so no directions are read and each user
            // keeps the AntiPassBackStatus it came with.
            apb = (GetSettingValue("PathAfterReader", true) != "0") ||
                (GetSettingValue("PathAfterDoorSwitch", true) != "0");
            if (apb && reset && GetSettingValue("PathResetClear", true) != "0")
                apb = false;
            if (apb)
            {
                Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Anti pass back support is on.");
                foreach (var u in users)
                {
                    // A failure reading one card is only logged; that user's status stays
                    // unchanged and the loop moves on to the next card.
                    try
                    {
                        u.AntiPassBackStatus = GetAntiPassBackDirection(u.CardID);
                        Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Got direction for " + u.CardID + ": " + u.AntiPassBackStatus);
                    }
                    catch (Exception exc)
                    {
                        Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Failed, "Could not read card " + u.CardID + " anti pass back status.", "SetData", DeviceId, 10, exc);
                    }
                }
            }



            int userscount = 0;
            // Only users with a non-empty CardID get a record, so this count sizes the user and
            // name buffers exactly. The encoding loop below applies the same filter to stay within
            // them.
            foreach (PelmeRiaUser user in users)
            {
                if (user.CardID == null || user.CardID == "")
                    continue;
                else
                    userscount++;
            }

            byte[] userBuffer = new byte[_Definitions.DefUsers.GetRecordSize() * userscount];
            _Definitions.DefUsers.FirstRecord();

            byte[] namesBuffer = new byte[_Definitions.DefNames.GetRecordSize() * userscount];
            _Definitions.DefNames.FirstRecord();
            byte[] name = new byte[_Definitions.DefNames.GetItem("NameData").GetLength()];

            HashSet<int> groupsUsed = new HashSet<int>();
            List<PelmeRiaTimeInterval> validationIntervals = new List<PelmeRiaTimeInterval>();

            // mbgId numbers the distinct validation interval sets from 1. It serves only as a key
            // and is later replaced by a structure index.
            int mbgId = 1;
            foreach (PelmeRiaUser u in users)
            {
                if (u.CardID == null || u.CardID == "")
                    continue;

                // Each user starts a new optimizer entry. The group id read after its intervals
                // are added is written as the user's Group and recorded in groupsUsed.
                opt.NewUser();

                // Intervals flagged DoNotSend are skipped. A positive macro number n becomes
                // function code 64 + n (Macro 3 gives Function 67), and this is written into the
                // interval objects themselves.
                foreach (var ival in u.Intervals.Where(i => !i.DoNotSend))
                {
                    if (ival.Macro > 0)
                        ival.Function = 64 + ival.Macro;
                    if (ival.AlternativeMacro > 0)
                        ival.AlternativeFunction = 64 + ival.AlternativeMacro;
                    if (ival.IntervalMacro > 0)
                        ival.IntervalFunction = 64 + ival.IntervalMacro;
                    opt.Add(ival.Reader, ival.TimeInterval, ival.Function, ival.AlternativeFunction, ival.IntervalFunction, ival.OutputsOverride);
                }

                int groupId = opt.GetUserGroupId();
                groupsUsed.Add(groupId);

                // This count includes DoNotSend intervals; the value is replaced later by the
                // optimizer's maximum.
                if (u.Intervals.Count > maxIntervals)
                    maxIntervals = u.Intervals.Count;

                // Convert.ToUInt64 throws on a non-numeric CardID, which ends SetData before any
                // upload. Bits above the card mask are dropped.
                UInt64 card = Convert.ToUInt64(u.CardID) & CardMask;
                _Definitions.DefUsers.SetValue(ref userBuffer, "RollCounter", 0);
                _Definitions.DefUsers.SetValue(ref userBuffer, "Group", groupId);
                _Definitions.DefUsers.SetValue(ref userBuffer, "Card", card);

                // A null or empty PIN is stored as 0, while a non-numeric PIN throws in the same
                // way as a bad card number.
                UInt32 pin = 0;
                if (u.PIN != null && u.PIN != "")
                {
                    pin = Convert.ToUInt32(u.PIN);
                }
                _Definitions.DefUsers.SetValue(ref userBuffer, "Pin", pin);

                _Definitions.DefUsers.SetValue(ref userBuffer, "FlagsAPBStatus", u.AntiPassBackStatus);
                _Definitions.DefUsers.SetValue(ref userBuffer, "Lost", u.LostCard ? 0xff : 0);

                _Definitions.DefUsers.SetValue(ref userBuffer, "Validation", u.RequiresValidation ? 0xff : 0);
                _Definitions.DefUsers.SetValue(ref userBuffer, "Master", u.Master ? 0xff : 0);
                _Definitions.DefUsers.SetValue(ref userBuffer, "FlagsAltFunInUse", u.IsAlternativeActionActive);
                _Definitions.DefUsers.SetValue(ref userBuffer, "FlagsCounterMode", 0);
                _Definitions.DefUsers.SetValue(ref userBuffer, "FlagsValueMode", 0);

                byte bIDType = 1;

                // Below firmware version 90523 the type comes from flags: Keypad gives 5,
                // otherwise Mobile gives 6, otherwise 1. Newer versions take IDType directly.
                if (connectedControllerVersion < 90523)
                {
                    if (u.Keypad)
                        bIDType = 5;
                    else if (u.Mobile)
                        bIDType = 6;
                }
                else
                {
                    bIDType = Convert.ToByte(u.IDType);
                }
                _Definitions.DefUsers.SetValue(ref userBuffer, "IdType", bIDType);
                _Definitions.DefUsers.SetValue(ref userBuffer, "IdKeyManagerTag", u.KeyManagerKeyTag);

                _Definitions.DefUsers.SetValue(ref userBuffer, "TemplateNrRdr1", u.TemplateNr1);
                _Definitions.DefUsers.SetValue(ref userBuffer, "TemplateNrRdr2", u.TemplateNr2);
                _Definitions.DefUsers.SetValue(ref userBuffer, "TemplateNrRdr3", u.TemplateNr3);
                _Definitions.DefUsers.SetValue(ref userBuffer, "TemplateNrRdr4", u.TemplateNr4);

                _Definitions.DefUsers.SetValue(ref userBuffer, "UserId", u.BindId);

                // Set validation intervals or ValidFrom/ValidTo

                if (u.RequiresValidation)
                {
                    // For users with validation intervals, ValidFrom first holds the placeholder 1
                    // and is later overwritten with the index of the validation structure holding
                    // their intervals. Users without validation intervals get the packed ValidFrom
                    // date instead.
                    ushort sval = 1;

                    if (u.ValidationInterval != null && u.ValidationInterval.Count > 0)
                    {
                        List<int> valIntervalIds = new List<int>();

                        foreach (var jhti in u.ValidationInterval)
                        {
                            valIntervalIds.Add(jhti.Id);
                        }

                        // Sorting makes the key independent of list order, so [5,2] and [2,5] map
                        // to the same definition.
                        valIntervalIds.Sort();

                        foreach (var jhti in u.ValidationInterval)
                        {
                            // validationIntervals gathers each interval id once across all users,
                            // keeping the first object seen for it.
                            if (validationIntervals.ToList().FindAll(vi => vi.Id == jhti.Id).Count == 0)
                            {
                                validationIntervals.Add(jhti);
                            }
                        }

                        // The first user with ids [2,5] gets definition 1 and mbgId becomes 2; a
                        // later user with [2,5] reuses 1. The saved record offset lets this user's
                        // ValidFrom be rewritten once structures are numbered.
                        if (validationDefs.ContainsKey(valIntervalIds))
                        {
                            validations.Add(new Tuple<int, int, int, int>(u.Id, _Definitions.DefUsers.GetOffset(), 0, validationDefs[valIntervalIds]));
                        }
                        else
                        {
                            validations.Add(new Tuple<int, int, int, int>(u.Id, _Definitions.DefUsers.GetOffset(), 0, mbgId));
                            validationDefs.Add(valIntervalIds, mbgId);
                            mbgId++;
                        }
                    }
                    else
                    {
                        sval = PackDate(u.ValidFrom, fentevoNotUsedMinDate);
                    }

                    _Definitions.DefUsers.SetValue(ref userBuffer, "ValidFrom", sval);
                }
                else
                {
                    var sval = PackDate(u.ValidFrom, fentevoNotUsedMinDate);

                    _Definitions.DefUsers.SetValue(ref userBuffer, "ValidFrom", sval);
                }

                var sval2 = PackDate(u.ValidTill, fentevoNotUsedMaxDate);
                _Definitions.DefUsers.SetValue(ref userBuffer, "ValidTo", sval2);

                _Definitions.DefUsers.SetValue(ref userBuffer, "LinkCode", u.LinkCode);

                // Options run after all fixed fields, so an option whose key names a user field
                // overrides the value set above. Keys that are not fields of the layout are
                // ignored.
                foreach (var op in u.Options)
                {
                    if (_Definitions.DefUsers.ContainsKey(op.Key))
                    {
                        _Definitions.DefUsers.SetValue(ref userBuffer, op.Key, op.Value);
                    }
                }

                for (int k = 0; k < name.Length; k++) name[k] = 0;
                _Definitions.DefNames.SetValue(ref namesBuffer, "NameData", name);

                name = PackUserNameUnicode(u.Name);

                _Definitions.DefNames.SetValue(ref namesBuffer, "NameData", name);
                _Definitions.DefNames.NextRecord();


                Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Set user: " + u.ToString() + ", Group: " + groupId, "SetData", DeviceId, 10, null);


                activeUsers++;
                // DefUsers and DefNames each advance once per card user, keeping user record i and
                // name record i aligned.
                _Definitions.DefUsers.NextRecord();
            }


            // Add offline commands

            foreach (var oc in offlineCommands.Where(c => c.Intervals.Count > 0))
            {
                opt.NewUser();
                foreach (var ival in oc.Intervals)
                {
                    opt.Add(0, ival.Item1, ival.Item2, ival.Item3, ival.Item4, ival.Item5);
                }
                int groupId = opt.GetUserGroupId();
                groupsUsed.Add(groupId);
                oc.GroupNumber = (ushort)groupId;
            }

            // All automatic functions share one optimizer entry, so together they yield a single
            // group id.
            opt.NewUser();
            foreach (var f in automaticFunctions)
            {
                foreach (var ival in f.Intervals)
                {
                    opt.Add(f.Reader, ival.Item1, ival.Item2, ival.Item3, ival.Item4, ival.Item5);
                }
            }

            int afGroupId = opt.GetUserGroupId();

            // afGroupAdd is true only when a user or offline command already has that same group
            // id. Otherwise the automatic functions' structures are removed further down; those
            // functions are written to the StructGroup table in their own records.
            bool afGroupAdd = groupsUsed.Contains(afGroupId);

            structures = opt.GetAllStructures();
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Got " + structures.Count + " structures!");
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Got " + opt.Groups.Count + " groups!");


            // The optimizer's maximum replaces the per-user value. It is then raised to the
            // largest interval count of any offline command or automatic function.
            maxIntervals = opt.GetMaxIntervals();
            foreach (var offcom in offlineCommands)
            {
                if (offcom.Intervals.Count > maxIntervals)
                {
                    maxIntervals = offcom.Intervals.Count;
                }
            }
            foreach (var autoFun in automaticFunctions)
            {
                if (autoFun.Intervals.Count > maxIntervals)
                {
                    maxIntervals = autoFun.Intervals.Count;
                }
            }


            // Remove intervals from structures where they are not needed

            List<PelmeRiaTimeInterval> resultIntervals = new List<PelmeRiaTimeInterval>();

            // Each structure's interval ids are looked up in the intervals dictionary. Ids missing
            // from it are dropped both from the structure and from the interval list.
            foreach (var st in structures)
            {
                List<Tuple<int, int, int, int, int>> usedInterals = new List<Tuple<int, int, int, int, int>>();

                foreach (var intervalId in st.IntervalIds)
                {
                    if (intervals.TryGetValue(intervalId, out PelmeRiaTimeInterval interval))
                    {
                        var resInterval = interval.Clone();

                        // An interval's function is redundant when it equals both the structure's
                        // function and its alternative function and no automatic function uses the
                        // interval. In that case the clone and the stored id get 0, so intervals
                        // that differ only in that function can merge into one entry.
                        if (interval.IntervalFunction == st.Function && interval.IntervalFunction == st.AlternativeFunction &&
                            !automaticFunctions.Any(f => f.Intervals.Contains(intervalId))
                            )
                        {
                            resInterval.IntervalFunction = 0;
                            usedInterals.Add(Tuple.Create(intervalId.Item1, intervalId.Item2, intervalId.Item3, 0, intervalId.Item5));
                        }
                        else
                        {
                            usedInterals.Add(intervalId);
                        }

                        resultIntervals.Add(resInterval);
                    }
                }

                // Distinct removes the ids that became identical once their interval function was
                // zeroed.
                st.IntervalIds = usedInterals.Distinct().ToList();
            }


            // Keep one interval per id and outputs override

            resultIntervals = resultIntervals.Where(i => !i.DoNotSend)
                .OrderBy(i => i.Id)
                .ThenBy(i => i.OutputsOverride)
                .GroupBy(i => Tuple.Create(i.Id, i.OutputsOverride))
                .Select(g => g.First())
                .ToList();

            // resultIntervals now holds one entry per (Id, OutputsOverride), keeping the first in
            // Id and override order and leaving out DoNotSend ones. Each entry's 1-based position
            // becomes its controller index, so (4,0), (4,1) and (7,0) get 1, 2 and 3.
            Dictionary<Tuple<int, int>, int> alternateIntervalIndeces = new Dictionary<Tuple<int, int>, int>();

            int ik = 1;
            foreach (var iv in resultIntervals)
            {
                alternateIntervalIndeces.Add(Tuple.Create(iv.Id, iv.OutputsOverride), ik);
                ik++;
            }

            // Validation intervals not yet listed are appended with the next indexes (4 in that
            // example). This way they are also sent by SetTimeIntervals and can be referenced by
            // validation structures.
            foreach (var iv in validationIntervals)
            {
                Tuple<int, int> t = new Tuple<int, int>(iv.Id, iv.OutputsOverride);
                if (!alternateIntervalIndeces.ContainsKey(t))
                {
                    alternateIntervalIndeces.Add(Tuple.Create(iv.Id, iv.OutputsOverride), ik++);
                    resultIntervals.Add(iv);
                }
            }

            // The automatic functions' group is kept only when a user or offline command shares
            // it.
            structures = structures.FindAll((s) => afGroupAdd || s.Group != afGroupId);

            // Pack structures 
            int strucsize = 16;
            int numberOfStructures = structures.Count();
            int numberOfValidationStructures = validationDefs.Keys.Count;
            int defgroup = 0;
            int maxStructId = 0;
            // structBuffer holds one 16-byte record per kept structure plus one per validation
            // definition. A definition that finds no matching interval leaves its record
            // zero-filled.
            byte[] structBuffer = new byte[strucsize * (numberOfStructures + numberOfValidationStructures)];

            List<byte> timeRecords = new List<byte>();
            int timeRecordOffset = 0;

            _Definitions.DefStructures.SetRecordSize(16);
            _Definitions.DefStructures.FirstRecord();

            // Structures are written sorted by group, readers and functions. defgroup ends at the
            // highest group used, and maxStructId counts the records written, which is the index
            // the next record receives.
            foreach (var s in structures.OrderBy(s => s.Group).ThenBy(s => s.ReaderFrom).ThenBy(s => s.ReaderTo).ThenBy(s => s.Function).ThenBy(s => s.AlternativeFunction))
            {
                if (s.Group > defgroup)
                {
                    defgroup = s.Group;
                }
                _Definitions.DefStructures.SetValue(ref structBuffer, "GroupL", s.Group);
                _Definitions.DefStructures.SetValue(ref structBuffer, "GroupH", 0);
                _Definitions.DefStructures.SetValue(ref structBuffer, "ReaderL", s.ReaderFrom);
                _Definitions.DefStructures.SetValue(ref structBuffer, "ReaderH", s.ReaderTo);
                _Definitions.DefStructures.SetValue(ref structBuffer, "Function", s.Function);
                _Definitions.DefStructures.SetValue(ref structBuffer, "AlternativeFunction", s.AlternativeFunction);
                _Definitions.DefStructures.SetValue(ref structBuffer, "DeviceAddress", 0);

                int length = 0;
                string intval = "[";
                List<byte> recordBytes = new List<byte>();
                // Ids are reduced to (Item1, Item5), the key shape of alternateIntervalIndeces,
                // and a pair missing from it throws KeyNotFoundException. Each index is stored as
                // one byte, so only its low eight bits are kept.
                foreach (var si in s.IntervalIds.Select(i => Tuple.Create(i.Item1, i.Item5)).Distinct())
                {
                    recordBytes.Add((byte)alternateIntervalIndeces[si]);
                    intval += si + " (cntl. index = " + recordBytes[recordBytes.Count - 1] + "), ";
                }
                intval += "]";
                _Definitions.DefStructures.SetValue(ref structBuffer, "TimeRecordLength", recordBytes.Count);
                // Each structure points at a contiguous run in the shared time-record list. If the
                // first has 2 indexes and the second 3, their offsets are 0 and 2, and the next
                // run starts at 5.
                _Definitions.DefStructures.SetValue(ref structBuffer, "TimeRecordOffset", timeRecordOffset);

                timeRecords.AddRange(recordBytes);
                _Definitions.DefStructures.NextRecord();
                timeRecordOffset += recordBytes.Count;

                maxStructId++;


                Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Structure: " + s.ToString());
            }

            // Validation structures take group numbers above every user group: if groups go up to
            // 6, the first validation structure uses group 7.
            defgroup++;

            List<int> ivalIds = validationIntervals.Select(vi => vi.Id).Distinct().ToList();

            foreach (var structure in validationDefs)
            {
                List<byte> intervalIndexes = new List<byte>();

                // Every result interval whose Id is in the definition is included, so one id with
                // several OutputsOverride values adds several indexes.
                var thisStructIntervals = resultIntervals.Where(il => structure.Key.Contains(il.Id)).ToList();
                if (thisStructIntervals.Count > 0)
                {
                    foreach (var ival in thisStructIntervals)
                    {
                        intervalIndexes.Add((byte)alternateIntervalIndeces[Tuple.Create(ival.Id, ival.OutputsOverride)]);
                    }


                    // Each validation structure covers readers 1 to 16 with function 1 and no
                    // alternative function.
                    _Definitions.DefStructures.SetValue(ref structBuffer, "GroupL", defgroup);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "GroupH", 0);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "ReaderL", 1);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "ReaderH", 16);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "Function", 1);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "AlternativeFunction", 0);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "DeviceAddress", 0);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "TimeRecordLength", thisStructIntervals.Count);
                    _Definitions.DefStructures.SetValue(ref structBuffer, "TimeRecordOffset", timeRecordOffset);
                    timeRecords.AddRange(intervalIndexes);

                    _Definitions.DefStructures.NextRecord();
                    timeRecordOffset += intervalIndexes.Count;

                    // Each user in this definition has its record revisited at the saved offset,
                    // and its ValidFrom is set to this structure's index. After 4 user structures,
                    // for example, the first validation structure is index 4. A definition with no
                    // matching intervals writes nothing, so its users keep ValidFrom 1.
                    foreach (var vali in validations.Where(fdug => fdug.Item4 == structure.Value))
                    {
                        _Definitions.DefUsers.SetOffset(vali.Item2);
                        _Definitions.DefUsers.SetValue(ref userBuffer, "ValidFrom", maxStructId);
                    }
                    defgroup++;
                    maxStructId++;
                }
            }

            // Send predefined group structures        

            byte[] autoFBuffer = new byte[strucsize * automaticFunctions.Count];
            // Automatic-function records continue the time-record offsets after the structures, so
            // all three tables index into one SGrpRecord list.
            _Definitions.DefAutoFunctions.FirstRecord();
            // Functions with a specific reader come first (false sorts before true), ordered by
            // reader and then by function. Reader 0 is written as the range 1 to 1, and every
            // record uses group 0.
            foreach (var f in automaticFunctions.OrderBy(f => f.Reader == 0).ThenBy(f => f.Reader).ThenBy(f => f.Function))
            {
                int readerLow = f.Reader;
                int readerHigh = f.Reader;
                if (f.Reader == 0)
                {
                    readerLow = 1;
                    readerHigh = 1;
                }
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "GroupL", 0);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "GroupH", 0);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "ReaderL", readerLow);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "ReaderH", readerHigh);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "Function", (byte)f.Function);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "AlternativeFunction", 0);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "DeviceAddress", 0);

                List<byte> intervalIndexes = new List<byte>();
                foreach (var si in f.Intervals.Select(i => Tuple.Create(i.Item1, i.Item5)).Distinct())
                {
                    intervalIndexes.Add((byte)alternateIntervalIndeces[si]);
                }
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "TimeRecordLength", intervalIndexes.Count);
                _Definitions.DefAutoFunctions.SetValue(ref autoFBuffer, "TimeRecordOffset", timeRecordOffset);
                timeRecords.AddRange(intervalIndexes);

                _Definitions.DefAutoFunctions.NextRecord();
                timeRecordOffset += intervalIndexes.Count;
            }


            // Each time record holds one interval index, and the buffer allows two bytes per
            // record.
            byte[] intervalBuffer = new byte[timeRecords.Count * 2];
            _Definitions.DefTimeRecords.FirstRecord();
            foreach (var r in timeRecords)
            {
                _Definitions.DefTimeRecords.SetValue(ref intervalBuffer, "IntervalId", r);
                _Definitions.DefTimeRecords.NextRecord();
            }

            // The master table buffer is built before the upload begins and is written last.
            byte[] masterdata = PrepareMaster();


            // Upload data to device

            int WaitTime = 10000;

            // Every step first waits for the controller with the same WaitTime. The clock and the
            // interval limit are set before any table is written, and each table is cleared before
            // its new buffer is written from offset 0.
            WaitForController(WaitTime);
            SetTime(DateTime.Now);

            WaitForController(WaitTime);
            SetMaxIntervals(maxIntervals);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Max intervals set to " + maxIntervals, "SetData", DeviceId, 10);

            WaitForController(WaitTime);
            ClearTable(FentevoSDKV9.SDKV9TableM.CardPin);
            MemoryWrite(FentevoSDKV9.SDKV9TableM.CardPin, 0, userBuffer);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Users written.", "SetData", DeviceId, 10);

            WaitForController(WaitTime);
            ClearTable(FentevoSDKV9.SDKV9TableM.Struct);
            MemoryWrite(FentevoSDKV9.SDKV9TableM.Struct, 0, structBuffer);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Structures written.", "SetData", DeviceId, 10);

            WaitForController(WaitTime);
            ClearTable(FentevoSDKV9.SDKV9TableM.StructGroup);
            MemoryWrite(FentevoSDKV9.SDKV9TableM.StructGroup, 0, autoFBuffer);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "automatic structures written.", "SetData", DeviceId, 10);

            WaitForController(WaitTime);
            ClearTable(FentevoSDKV9.SDKV9TableM.SGrpRecord);
            MemoryWrite(FentevoSDKV9.SDKV9TableM.SGrpRecord, 0, intervalBuffer);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Time Records written.", "SetData", DeviceId, 10);

            WaitForController(WaitTime);
            ClearTable(FentevoSDKV9.SDKV9TableM.Names);
            MemoryWrite(FentevoSDKV9.SDKV9TableM.Names, 0, namesBuffer);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Names written.", "SetData", DeviceId, 10);

            WaitForController(WaitTime);
            // SetTimeIntervals gets the list whose positions define the indexes already packed
            // into the time records. The list must keep the same order between packing and this
            // call.
            SetTimeIntervals(resultIntervals);

            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Intervals written.", "SetData", DeviceId, 10);
            // A null holiday list skips this step.
            if (holidays != null)
            {
                WaitForController(WaitTime);
                SetHolidays(holidays);
                Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Holidays written.", "SetData", DeviceId, 10);
            }

            WaitForController(WaitTime);
            ClearTable(FentevoSDKV9.SDKV9TableM.Master);
            MemoryWrite(FentevoSDKV9.SDKV9TableM.Master, 0, masterdata);
            Log(Fentevo.FentevoLib.Logger.Message.identifier_PelmeRia_Controller_SetData_Info, "Masters written.", "SetData", DeviceId, 10);

            // Progress is reported once, as 16 with "mm_user", and only when a callback is
            // supplied and sendTables is true.
            if (callbackOnOperationProgress != null)
            {
                OperationProgress msg = new OperationProgress();
                if (sendTables)
                {
                    msg.Progress = 16;
                    msg.ProgressMessages = new List<string>();
                    msg.ProgressMessages.Add("mm_user");
                    callbackOnOperationProgress(msg);
                }
            }

        }

    }
}
