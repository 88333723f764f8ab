// Compile-only stand-in for Telerik UI for WPF, written from the project's callers; it does nothing at run time.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Telerik.Windows.SyntaxEditor.Core.Editor;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace Telerik.Windows.Controls
{
    public class RadSyntaxEditor : Control, ITextDocumentEditor
    {
        public TextDocument Document { get; set; }
        public bool IsReadOnly { get; set; }
        public TaggersRegistry TaggersRegistry { get; } = new TaggersRegistry();
        public TextFormatDefinitionCollection TextFormatDefinitions { get; } = new TextFormatDefinitionCollection();
        public event EventHandler<TextContentChangedEventArgs> DocumentContentChanged;
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.Taggers
{
    /// <summary>
    /// RegisterTagger discards the tagger here, so no tagging ever runs; Telerik adds it to the
    /// editor's taggers.
    /// </summary>
    public class TaggersRegistry { public void RegisterTagger(object tagger) { } }
    public class BracketFoldingTagger { public BracketFoldingTagger(ITextDocumentEditor editor) { } }
}

namespace Telerik.Windows.Controls.SyntaxEditor.UI
{
    public class TextFormatDefinition { public TextFormatDefinition(Brush foreground) { } }
    public class TextFormatDefinitionCollection { public void AddLast(ClassificationType type, TextFormatDefinition definition) { } }
}

namespace Telerik.Windows.SyntaxEditor.Core.Editor
{
    public interface ITextDocumentEditor { TextDocument Document { get; } }
}

namespace Telerik.Windows.SyntaxEditor.Core.Text
{
    public class TextDocument
    {
        public TextDocument(string text) { CurrentSnapshot = new TextSnapshot(text); }
        public TextSnapshot CurrentSnapshot { get; }
    }
    public class TextSnapshot
    {
        private readonly string _text;
        public TextSnapshot(string text) { _text = text; }
        public string GetText() => _text;
    }
    public struct Span
    {
        public Span(int start, int length) { Start = start; Length = length; }
        public int Start { get; }
        public int Length { get; }
    }
    public class TextSnapshotSpan
    {
        /// <summary>
        /// The constructor ignores both arguments, so Start stays 0 and GetText gives an empty
        /// string, unlike Telerik, which returns the span's position and text.
        /// </summary>
        public TextSnapshotSpan(TextSnapshot snapshot, Span span) { }
        public int Start { get; }
        public string GetText() => string.Empty;
    }
    public class NormalizedSnapshotSpanCollection : List<TextSnapshotSpan> { }
    public class TextContentChangedEventArgs : EventArgs { }
}

namespace Telerik.Windows.SyntaxEditor.Core.Tagging
{
    public class ClassificationType { public ClassificationType(string name) { } }
    public class ClassificationTag { public ClassificationTag(ClassificationType type) { } }
    public class TagSpan<T> { public TagSpan(TextSnapshotSpan span, T tag) { } }
    public abstract class TaggerBase<T>
    {
        protected TaggerBase(ITextDocumentEditor editor) { Document = editor.Document; }
        public TextDocument Document { get; }
        public abstract IEnumerable<TagSpan<T>> GetTags(NormalizedSnapshotSpanCollection spans);
    }
}
