/*
 * Carries one fingerprint template with no logic: its owner ids, finger, template text and size,
 * quality, content value, validity window, validator, change flag and an optional bitmap image.
 */
using System;
using System.Drawing;
using Fentevo.FentevoLib.Definitions;

namespace PelmeRia
{
    public class PelmeRiaFingerTemplate
    {
        public int FingerTemplateNumber { get; set; }
        public int UserId { get; set; }
        public int UserReferenceId { get; set; }
        public FingerNames Finger { get; set; }
        public string Template { get; set; }
        public int TemplateSize { get; set; }
        public int Quality { get; set; }
        public int Content { get; set; }
        /// <summary>
        /// Only a settable flag here; nothing in this class sets or clears it.
        /// </summary>
        public bool Changed { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTill { get; set; }
        public string Validator { get; set; }
        public Bitmap Image { get; set; }
    }
}
