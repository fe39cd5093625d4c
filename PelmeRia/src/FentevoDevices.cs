/*
 * Looks up devices in the static catalogue from FentevoDeviceDescriptor. Callers get a
 * DeviceDescriptor by controller type or by model string, check firmware and screen-resolution
 * combinations, and get the default keypad images and sounds for a descriptor. Every lookup scans
 * the same shared list, and both descriptor lookups fall back to defaultDevice when nothing
 * matches. The keypad methods first pick a list of resource names from the descriptor, then fetch
 * the bytes from the Config dictionaries. The controller-type arrays at the end of the class are
 * built from the catalogue once, during type initialisation, and IsFingerController depends on one
 * of them.
 */
using Fentevo.FentevoLib;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PelmeRia
{
    public static class FentevoDevices
    {
        public const int RexF_MaxFingerTemplates = 989;
        /// <summary>
        /// Reader types counted as finger readers. IsFingerReader tests membership in this array,
        /// and FingerControllers is built from it, so adding a reader type here also widens that
        /// array.
        /// </summary>
        public static ReaderType[] FingerReaders = { ReaderType.Finger, ReaderType.FingerRfidHidprox, ReaderType.FingerRfidIclass, ReaderType.FingerRfidMifare };
        /// <summary>
        /// This holds the catalogue list's reference, not a copy. Every lookup below scans this
        /// list in its stored order, so when several entries match, the first one wins.
        /// </summary>
        private static List<DeviceDescriptor> fentevoDevices = FentevoDeviceDescriptor.fentevoDevices;
        /// <summary>
        /// Field initializers run in textual order, so fentevoDevices must be assigned before this
        /// line. While this call runs, defaultDevice is still null, so it stays null if the
        /// catalogue has no Default entry.
        /// </summary>
        private static DeviceDescriptor defaultDevice = GetByControllerType(ControllerType.Default);

        public static DeviceDescriptor GetByControllerType(ControllerType controllerType)
        {
            DeviceDescriptor resultDevice;
            // Keeps the entries of the requested type. If any exist, the first in catalogue order
            // is returned; otherwise the result is defaultDevice.
            var deviceDescriptors = from jds in fentevoDevices where jds.controllerType == controllerType select jds;

            if (deviceDescriptors.Any())
            {
                resultDevice = deviceDescriptors.FirstOrDefault();
            }
            else
            {
                resultDevice = defaultDevice;
            }

            return resultDevice;
        }

        public static DeviceDescriptor GetByControllerModel(string controllerModel)
        {
            // Passes defaultDevice as the expected device. When that is the catalogue's Default
            // entry, its type is Default, so the tie-break below is skipped and the first exact
            // match is returned.
            return GetByControllerModel(controllerModel, defaultDevice);
        }
        public static DeviceDescriptor GetByControllerModel(string controllerModel, DeviceDescriptor expectedDevice)
        {
            // Each branch below overwrites this starting value. defaultDevice comes back only when
            // neither pass matches, or when the tie-break finds no entry of the expected type.
            DeviceDescriptor resultDevice = defaultDevice;
            // The similarity pass applies only when both the query and a catalogue model are
            // longer than two characters and the catalogue model starts with a digit. It compares
            // the first three characters, so a query "412X" would match a catalogue "412B", and
            // the first such entry wins with expectedDevice ignored. Models not starting with a
            // digit are reachable only through exact equality. controllerModel must not be null
            // while the catalogue has entries, because its Length is read in the filter.
            IEnumerable<DeviceDescriptor> deviceDescriptors;

            //first search by similarity
            deviceDescriptors = from jds in fentevoDevices where
                                    controllerModel.Length > 2 && jds.controllerModel.Length > 2 
                                    && Char.IsDigit(jds.controllerModel[0]) && jds.controllerModel.Substring(0, 3) == controllerModel.Substring(0, 3) select jds;
            if (deviceDescriptors.Any())
            {
                resultDevice = deviceDescriptors.FirstOrDefault();
            }
            else
            {
                // Second pass: exact, case-sensitive comparison of the whole model string.
                deviceDescriptors = from jds in fentevoDevices where jds.controllerModel == controllerModel select jds;
                
                //then by full equality
                if (deviceDescriptors.Any())
                {
                    //if there are more devices with the same model, use the one which was searched
                    if (deviceDescriptors.Count() > 1 && expectedDevice.controllerType != ControllerType.Default)
                    {
                        // Count() > 1 is tested first, so expectedDevice is read only when the
                        // model is ambiguous. Among the duplicates, the first with the expected
                        // controller type wins. If none has that type, defaultDevice is returned
                        // instead of an arbitrary duplicate.
                        resultDevice = deviceDescriptors.Where(jds => jds.controllerType == expectedDevice.controllerType).DefaultIfEmpty(defaultDevice).First();
                    }
                    else resultDevice = deviceDescriptors.FirstOrDefault();

                }
                else
                {
                    resultDevice = defaultDevice;
                }
            }

              
            return resultDevice;
        }

        public static bool CheckFirmwareVersion(string controllerModel, string controllerFirmwareVersion)
        {
            // True when some entry with exactly this model has a firmware string that begins with
            // the given value. For example, passing "9.1" matches an entry listed as "9.1.4".
            return fentevoDevices.Any(jds => jds.controllerModel == controllerModel && jds.controllerFirmwareVersion.StartsWith(controllerFirmwareVersion));
        }

        public static bool CheckScreenResoluton(ControllerType controllerType, ScreenResoluton screenResoluton)
        {
            // Needs this exact type and resolution pair in one entry. A type that is listed only
            // with other resolutions gives false.
            return fentevoDevices.Any(jds => jds.controllerType == controllerType && jds.screenResoluton == screenResoluton);
        }

        /// <summary>
        /// Returns one byte array per name in the chosen list, in list order, so positions in the
        /// result match positions in the name array. A null name, or a name missing from
        /// Config.DefaultKeypadImages, yields an empty array in its slot instead of being dropped.
        /// Controller types not handled below, and NET_3T3 with a resolution other than Medium or
        /// HighLandscape, leave names empty and produce an empty list.
        /// </summary>
        public static List<byte[]> GetDefaultKeypadImages(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            string[] names = new string[] { };
            // Firmware numbers of 90800 and up select the longer image sets, which put the _h
            // background first. Lower numbers select the shorter sets, which put the _v background
            // first. As a result, index 0 holds a different image in each branch.
            if (firmwareVersion >= 90800)
            {
                    switch (deviceDescriptor.controllerType)
                    {
                        // These three controller types share one two-image list.
                        case ControllerType.NET_Single:
                        case ControllerType.NET_SingleSE:
                        case ControllerType.NET_SingleSE_V:
                            names = new string[]
                            {
                                "back_s_h.jig",
                                "back_s_v.jig"
                            };
                            break;
                        case ControllerType.NET_Half:
                            // The null near the end of this list keeps its slot: the final loop
                            // turns it into an empty array, so the entries after it keep their
                            // indexes.
                            names = new string[]
                            {
                                "back_h_h.jig",
                                "back_h_v.jig",
                                "RegisH_H_154x78POSLOVNO.jig",
                                "RegisH_H_154x78PRIVATNO.jig",
                                "RegisH_H_154x78IZREDNO.jig",
                                "RegisH_H_154x78INFO.jig",
                                "RegisH_H_154x78URA.jig",
                                "RegisH_H_154x78PREKLICI.jig",
                                "RegisH_Fentevo130x28.jig",
                                "RegisH_H_154x78PRAZNO.jig",
                                "RegisH_V_130x105POSLOVNO.jig",
                                "RegisH_V_130x105PRIVATNO.jig",
                                "RegisH_V_130x105IZREDNO.jig",
                                "RegisH_V_130x105INFO.jig",
                                "RegisH_V_130x105URA.jig",
                                "RegisH_V_130x105PREKLICI.jig",
                                null,
                                "RegisH_V_130x105PRAZNO.jig"
                            };
                            break;
                        case ControllerType.NET_Medium:
                            names = new string[]
                            {
                                "back_t_h.jig",
                                "back_t_v.jig",
                                "RegisM_H_258x129POSLOVNO.jig",
                                "RegisM_H_258x129PRIVATNO.jig",
                                "RegisM_H_258x129IZREDNO.jig",
                                "RegisM_H_258x129INFO.jig",
                                "RegisM_H_258x129URA.jig",
                                "RegisM_H_258x129PREKLICI.jig",
                                "RegisM_Fentevo192x48.jig",
                                "RegisM_H_258x129PRAZNO.jig",
                                "RegisM_V_232x176POSLOVNO.jig",
                                "RegisM_V_232x176PRIVATNO.jig",
                                "RegisM_V_232x176IZREDNO.jig",
                                "RegisM_V_232x176INFO.jig",
                                "RegisM_V_232x176URA.jig",
                                "RegisM_V_232x176PREKLICI.jig",
                                null,
                                "RegisM_V_232x176PRAZNO.jig"
                            };
                            break;
                        case ControllerType.NET_3T3:
                            // For NET_3T3 the image set depends on the descriptor's screen
                            // resolution, not on the type alone.
                            switch (deviceDescriptor.screenResoluton)
                            {
                                case ScreenResoluton.Medium:
                                    names = new string[]
                                    {
                                        "back_t_h.jig",
                                        "back_t_v.jig",
                                        "Regis3T3_H_258x124POSLOVNO.jig",
                                        "Regis3T3_H_258x124PRIVATNO.jig",
                                        "Regis3T3_H_258x124IZREDNO.jig",
                                        "Regis3T3_H_258x124INFO.jig",
                                        "Regis3T3_H_258x124URA.jig",
                                        "Regis3T3_H_258x124PREKLICI.jig",
                                        "Regis3T3_Fentevo192x48.jig",
                                        "Regis3T3_H_258x124PRAZNO.jig",
                                        "Regis3T3_V_216x176POSLOVNO.jig",
                                        "Regis3T3_V_216x176PRIVATNO.jig",
                                        "Regis3T3_V_216x176IZREDNO.jig",
                                        "Regis3T3_V_216x176INFO.jig",
                                        "Regis3T3_V_216x176URA.jig",
                                        "Regis3T3_V_216x176PREKLICI.jig",
                                        null,
                                        "Regis3T3_V_216x176PRAZNO.jig"
                                    };
                                    break;
                                case ScreenResoluton.HighLandscape:
                                    names = new string[]
                                    {
                                        "back_tb_h.jig",
                                        "back_tb_v.jig",
                                        "Regis3T4_H_332x155POSLOVNO.jig",
                                        "Regis3T4_H_332x155PRIVATNO.jig",
                                        "Regis3T4_H_332x155IZREDNO.jig",
                                        "Regis3T4_H_332x155INFO.jig",
                                        "Regis3T4_H_332x155URA.jig",
                                        "Regis3T4_H_332x155PREKLICI.jig",
                                        "Regis3T4_Fentevo192x58.jig",
                                        "Regis3T4_H_332x155PRAZNO.jig",
                                        "Regis3T4_V_292x228POSLOVNO.jig",
                                        "Regis3T4_V_292x228PRIVATNO.jig",
                                        "Regis3T4_V_292x228IZREDNO.jig",
                                        "Regis3T4_V_292x228INFO.jig",
                                        "Regis3T4_V_292x228URA.jig",
                                        "Regis3T4_V_292x228PREKLICI.jig",
                                        null,
                                        "Regis3T4_V_292x228PRAZNO.jig"
                                    };
                                    break;
                            }
                            break;
                    }
            }
            else
            {
                    switch (deviceDescriptor.controllerType)
                    {
                        case ControllerType.NET_Single:
                        case ControllerType.NET_SingleSE:
                        case ControllerType.NET_SingleSE_V:
                            names = new string[]
                            {
                                "back_s_v.jig",
                                "back_s_h.jig"
                            };
                            break;
                        case ControllerType.NET_Half:
                            names = new string[]
                            {
                                "back_h_v.jig",
                                "back_h_h.jig",
                                "br_h.jig",
                                "bg_h.jig",
                                "bb_h.jig"
                            };
                            break;
                        case ControllerType.NET_Medium:
                            names = new string[]
                            {
                                "back_t_v.jig",
                                "back_t_h.jig",
                                "br_m.jig",
                                "bg_m.jig",
                                "bb_m.jig",
                                "tg_m.jig",
                                "to_m.jig",
                                "td_m.jig"
                            };
                            break;
                        case ControllerType.NET_3T3:
                            switch (deviceDescriptor.screenResoluton)
                            {
                                case ScreenResoluton.Medium:
                                    names = new string[]
                                    {
                                        "back_t_v.jig",
                                        "back_t_h.jig",
                                        "br_t.jig",
                                        "bg_t.jig",
                                        "bb_t.jig",
                                        "tg_t.jig",
                                        "to_t.jig",
                                        "td_t.jig"
                                    };
                                    break;
                                case ScreenResoluton.HighLandscape:
                                    names = new string[]
                                    {
                                        "back_tb_v.jig",
                                        "back_tb_h.jig",
                                        "br_tb.jig",
                                        "bg_tb.jig",
                                        "bb_tb.jig",
                                        "tg_tb.jig",
                                        "to_tb.jig",
                                        "td_tb.jig"
                                    };
                                    break;
                            }
                            break;
                    }
            }

            // result.Count always equals names.Length, because each name adds exactly one element.
            List<byte[]> result = new List<byte[]>();
            foreach (string name in names)
            {
                Byte[] data;
                if (!string.IsNullOrEmpty(name) && Config.DefaultKeypadImages.TryGetValue(name, out data))
                {
                    result.Add(data);
                }
                else
                {
                    result.Add(new Byte[0]);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the images, a sound name missing from Config.DefaultKeypadSounds is skipped
        /// rather than replaced by an empty array. Later sounds then move up one index, and the
        /// list can be shorter than eight. A descriptor whose controllerSounds is not Default
        /// returns an empty list.
        /// </summary>
        public static List<byte[]> GetDefaultKeypadSounds(DeviceDescriptor deviceDescriptor, int firmwareVersion)
        {
            string[] names = new string[] { };

            switch (deviceDescriptor.controllerSounds)
            {
                case ControllerSounds.Default:
                    names = new string[]
                    {
                        "error.raw",
                        "ok.raw",
                        "click.raw",
                        "ring.raw",
                        "warning.raw",
                        "alarm.raw",
                        "beep.raw",
                        "ok3x.raw"
                    };
                    break;
            }

            List<byte[]> result = new List<byte[]>();
            foreach (string name in names)
            {
                Byte[] data;
                if (Config.DefaultKeypadSounds.TryGetValue(name, out data))
                {
                    result.Add(data);
                }
            }
            return result;
        }
        public static bool IsFingerController(ControllerType ctrlType)
        {
            // FingerControllers holds every controller type that has at least one catalogue entry
            // whose readerType is listed in FingerReaders.
            return Array.Exists(FingerControllers, x => x == ctrlType);
        }

        public static bool IsFingerReader(ReaderType rdrType)
        {
            return Array.Exists(FingerReaders, x => x == rdrType);
        }
        public const int NET_DEFAULT_DEVICE_TIMEOUT = 60000;

        /// <summary>
        /// Static initialisers run in textual order, so these arrays are built after fentevoDevices
        /// and FingerReaders are set. They are computed once and do not follow later changes to the
        /// catalogue list. Distinct lists each controller type once, even when several descriptors
        /// share it.
        /// </summary>
        public static ControllerType[] V7to9Controllers = fentevoDevices.Where(d => d.v7Legacy).Select(d => d.controllerType).Distinct().ToArray();
        public static ControllerType[] V9NetControllers = fentevoDevices.Where(d => d.v9Network).Select(d => d.controllerType).Distinct().ToArray();
        public static ControllerType[] FingerControllers = fentevoDevices.Where(d => FingerReaders.Contains(d.readerType)).Select(d => d.controllerType).Distinct().ToArray();
    }
}
