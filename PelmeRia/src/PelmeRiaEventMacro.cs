/*
 * Links an event id to a macro id, with a record level.
 */
namespace PelmeRia
{
    public class PelmeRiaEventMacro
    {
        public int EventId { get; set; }
        public int MacroId { get; set; }
        public int RecordLevel { get; set; }
    }
}
