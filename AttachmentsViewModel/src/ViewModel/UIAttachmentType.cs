/*
 * Wraps AttachmentTypeData for binding. It keeps file suffixes as one '|'-separated string in
 * Suffixes and exposes them as a sequence. AddSuffix and RemoveSuffix rewrite that string and
 * raise PropertyChanged for SuffixList so bound views read it again. GetForData builds an instance
 * from plain data through InterfaceTools.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AttachmentsInterface.DataContracts;
using DalteRen;

namespace AttachmentsViewModel.ViewModel
{
    public class UIAttachmentType : AttachmentTypeData, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        internal void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// A function that takes an AttachmentTypeData and generates a corresponding UIAttachmentType
        /// </summary>
        /// <param name="data">The attachment type to cast</param>
        /// <returns></returns>
        public static UIAttachmentType GetForData(AttachmentTypeData data)
        {
            return InterfaceTools.GetDownCastedClone(data,
                typeof(AttachmentTypeData), typeof(UIAttachmentType)) as UIAttachmentType;
        }

        /// <summary>
        /// For example, "pdf|doc" gives "pdf" and "doc", and null gives an empty sequence. An empty
        /// string still gives one empty entry.
        /// </summary>
        public IEnumerable<string> SuffixList
        {
            get
            {
                var suffixes = Suffixes?.Split('|');
                return suffixes ?? Enumerable.Empty<string>();
            }
        }

        public void AddSuffix(string suffix)
        {
            // Suffixes must not be null here. A separator is added only between entries, so ""
            // becomes "pdf" and "pdf" becomes "pdf|doc". Duplicates are not checked.
            if (Suffixes.Length > 0)
                Suffixes += "|";
            Suffixes += suffix;
            NotifyPropertyChanged(nameof(SuffixList));
        }

        public void RemoveSuffix(string suffix)
        {
            // Loops until IndexOfEntry finds no whole entry, so every copy is removed.
            var index = IndexOfEntry(Suffixes, suffix);
            while (index != -1)
            {
                // A later entry takes its leading '|' with it, so removing "doc" from "pdf|doc"
                // removes index 3 to 6 and leaves "pdf". A first entry takes the following '|',
                // and Math.Min clamps for a sole entry: "doc" becomes "".
                if (index > 0)
                    Suffixes = Suffixes.Remove(index - 1, suffix.Length + 1);
                else
                    Suffixes = Suffixes.Remove(index, Math.Min(suffix.Length + 1, Suffixes.Length));
                index = IndexOfEntry(Suffixes, suffix);
            }

            NotifyPropertyChanged(nameof(SuffixList));
        }

        /// <summary>
        /// Matches only whole entries bounded by the string ends or '|', using ordinal comparison.
        /// In "docx|doc", "doc" at 0 is skipped because 'x' follows, and 5 is returned.
        /// </summary>
        private static int IndexOfEntry(string text, string entry)
        {
            var index = text.IndexOf(entry, StringComparison.Ordinal);
            while (index != -1)
            {
                var end = index + entry.Length;
                if ((index == 0 || text[index - 1] == '|') && (end == text.Length || text[end] == '|'))
                    return index;
                index = index < text.Length ? text.IndexOf(entry, index + 1, StringComparison.Ordinal) : -1;
            }
            return -1;
        }
    }
}
