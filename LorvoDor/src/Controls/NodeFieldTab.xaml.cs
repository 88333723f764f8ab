/*
 * Shows a NodeFields object in a WPF user control, with its AdditionalInfo text in a syntax editor
 * that has JSON coloring and bracket folding. SetDataContext pretty-prints AdditionalInfo when it
 * parses as JSON, binds the fields and loads the text into a fresh editor document. The Loaded
 * handler registers the taggers and colors. Edits mark the attached Node as ChangedByPlugin, and
 * content changes copy the editor text back into AdditionalInfo.
 */
using BelriLio.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.SyntaxEditor.Core.Editor;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;
using XTViewModel;

namespace LorvoDor.Controls
{
    /// <summary>
    /// Interaktionslogik für NodeFieldTab.xaml
    /// </summary>
    public partial class NodeFieldTab : UserControl
    {
        /// <summary>
        /// Stays null until UserControl_Loaded creates and registers it.
        /// </summary>
        public BracketFoldingTagger foldingTagger { get; private set; }

        /// <summary>
        /// While this is null, the editor handlers neither flag changes nor write the text back.
        /// </summary>
        public UINode Node;

        public NodeFieldTab()
        {
            InitializeComponent();
        }

        public void SetDataContext(NodeFields fields)
        {
            if ((fields != null) && (fields.AdditionalInfo != null) && !String.IsNullOrEmpty(fields.AdditionalInfo.ToString()))
            {
                try
                {
                    // Text that is not valid JSON throws here and is kept unchanged by the empty
                    // catch; '{"a":1}' would come back indented over three lines.
                    var formattedJson = JToken.Parse(fields.AdditionalInfo.ToString());
                    fields.AdditionalInfo = formattedJson.ToString(Formatting.Indented);
                }
                catch (Exception)
                {
                    //nix tun
                }
            }
            this.DataContext = fields;
            // Replaces any previous document; with null fields the editor shows empty text.
            this.edtAdditionalInfo.Document = new TextDocument(fields?.AdditionalInfo ?? string.Empty);
        }

        public void SetEditMode(bool isEdit)
        {
            // The chained assignment gives both editors the same read-only state.
            edtAdditionalInfo.IsReadOnly = edtArticleNr.IsReadOnly = !isEdit;
        }

        private void edtAdditionalInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Node != null)
            {
                Node.ChangedByPlugin = true;
            }
        }

        private void edtAdditionalInfo_DocumentChanged(object sender, EventArgs e)
        {
            if (Node != null)
            {
                Node.ChangedByPlugin = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            JsonTagger tagger = new JsonTagger(this.edtAdditionalInfo);
            this.edtAdditionalInfo.TaggersRegistry.RegisterTagger(tagger);

            // Each format applies to the token type of that name, so the colors only show once the
            // tagger above classifies text.
            this.edtAdditionalInfo.TextFormatDefinitions.AddLast(JsonTypes.Key, new Telerik.Windows.Controls.SyntaxEditor.UI.TextFormatDefinition(new SolidColorBrush(Colors.DarkSlateBlue)));
            this.edtAdditionalInfo.TextFormatDefinitions.AddLast(JsonTypes.StringLiteral, new Telerik.Windows.Controls.SyntaxEditor.UI.TextFormatDefinition(new SolidColorBrush(Colors.DarkRed)));
            this.edtAdditionalInfo.TextFormatDefinitions.AddLast(JsonTypes.Number, new Telerik.Windows.Controls.SyntaxEditor.UI.TextFormatDefinition(new SolidColorBrush(Colors.DarkGreen)));
            this.edtAdditionalInfo.TextFormatDefinitions.AddLast(JsonTypes.TrueFalseNull, new Telerik.Windows.Controls.SyntaxEditor.UI.TextFormatDefinition(new SolidColorBrush(Colors.DarkBlue)));

            foldingTagger = new BracketFoldingTagger(this.edtAdditionalInfo as ITextDocumentEditor);
            this.edtAdditionalInfo.TaggersRegistry.RegisterTagger(this.foldingTagger);

        }

        private void edtAdditionalInfo_DocumentContentChanged(object sender, TextContentChangedEventArgs e)
        {
            if (Node != null)
            {
                Node.ChangedByPlugin = true;

                // Writes back only when a Node is attached and the DataContext is a NodeFields;
                // otherwise edits stay in the editor alone.
                if (DataContext is NodeFields)
                    (DataContext as NodeFields).AdditionalInfo = edtAdditionalInfo.Document.CurrentSnapshot.GetText();
            }
        }
    }
}
