/*
 * Describes one device model's capabilities as a value type, which XmlSerializer writes and reads
 * as a devicedescriptor element with every field stored as an attribute. The attribute names, not
 * the field names, fix the XML format, so changing an attribute name stops XML that is already
 * stored from reading back. As a struct, it is copied on every assignment and can never be null.
 */
using System.Xml.Serialization;

namespace PelmeRia
{
    [XmlRoot("devicedescriptor")]
    public struct DeviceDescriptor
    {
        [XmlAttribute("controllertype")]
        public ControllerType       controllerType;
        [XmlAttribute("controllerkind")]
        public ControllerKind       controllerKind;
        [XmlAttribute("controllersounds")]
        public ControllerSounds     controllerSounds;
        /// <summary>
        /// The attribute keeps the screenresoluton spelling. XML that spells it otherwise leaves
        /// this field at its default of 0, which is R800x480, not None.
        /// </summary>
        [XmlAttribute("screenresoluton")]
        public ScreenResoluton      screenResoluton;

        [XmlAttribute("readertype")]
        public ReaderType           readerType;

        [XmlAttribute("maxreaders")]
        public int                  maxReaders;
        [XmlAttribute("maxinputs")]
        public int                  maxInputs;
        [XmlAttribute("maxoutputs")]
        public int                  maxOutputs;

        // V7 && V9 Support definition. Some devices are only V7 or V9 compliant but some are compliant with both versions for compatibility purposes. Jamlink will have to deal with this.
        [XmlAttribute("v7legacy")]
        public bool                 v7Legacy;
        [XmlAttribute("v9network")]
        public bool                 v9Network;

        /// <summary>
        /// In a zeroed struct both strings default to null. The table in FentevoDeviceDescriptor
        /// passes empty strings instead where it has no value.
        /// </summary>
        [XmlAttribute("controllermodel")]
        public string               controllerModel;
        [XmlAttribute("controllerfirmwareversion")]
        public string               controllerFirmwareVersion;

        public DeviceDescriptor(
            ControllerType controllerType,
            ControllerKind controllerKind,
            ControllerSounds controllerSounds,
            ScreenResoluton screenResoluton,
            ReaderType readerType,
            int maxReaders,
            int maxInputs,
            int maxOutputs,
            bool v7Legacy,
            bool v9Network,
            string controllerModel,
            string controllerFirmwareVersion
            )
        {
            // Each assignment needs this. because the parameter of the same name hides the field.
            this.controllerType = controllerType;
            this.controllerKind = controllerKind;
            this.controllerSounds = controllerSounds;
            this.screenResoluton = screenResoluton;

            this.readerType = readerType;

            this.maxReaders = maxReaders;
            this.maxInputs = maxInputs;
            this.maxOutputs = maxOutputs;

            this.v7Legacy = v7Legacy;
            this.v9Network = v9Network;

            this.controllerModel = controllerModel;
            this.controllerFirmwareVersion = controllerFirmwareVersion;
        }
    }
}
