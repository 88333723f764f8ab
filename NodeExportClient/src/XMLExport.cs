/*
 * Offers an export command for a selected UINode, a RootNode or no selection at all. It fetches
 * the current server's export filters and opens a non-modal export window owned by the main
 * window. A static helper writes an export result's data to a file through VMTools, using one
 * filter's paths and settings. CanExecute and Execute accept the same three kinds of reference.
 */
using NodeExportInterface;
using NodeExportInterface.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using XTClient.Common.Persistence;
using DalteRen.Modules;
using XTViewModel;

namespace NodeExportClient
{
    public class XMLExport : IModuleCommand
    {
        public string GetCommandID()
        {
            return "NodeXmlExp";
        }

        public string GetCommandTitle(object reference)
        {
            return "XMLExport";
        }

        public CommandType GetType()
        {
            return CommandType.TypeButton;
        }

        public bool CanExecute(object reference)
        {
            return reference is UINode || reference == null || reference is RootNode;
        }

        public void Execute(object reference, out bool requireRefresh)
        {
            // Any reference that CanExecute would refuse gets an error box instead of a window.
            if (reference as UINode == null && reference != null && !(reference is RootNode))
            {
                System.Windows.MessageBox.Show("Node isn't UINode nor RootNode", CommonStrings.Strings.Error, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                requireRefresh = false;
                return;
            }

            // For a RootNode or null reference this yields null, so the window receives no node.
            UINode selectedNode = reference as UINode;
            
            INodeExport channel = CurrentServer.Server;
            List<ExportFilter> filters = channel.GetExportFilters().ToList();

            NodeExportWindow exportForm = new NodeExportWindow(selectedNode, filters, channel);
            exportForm.Owner = System.Windows.Application.Current.MainWindow;
            exportForm.Show();

            // Show does not block, so Execute returns before any export runs and never asks for a
            // refresh.
            requireRefresh = false;
        }

        internal static void createXMLFile(ExportFilter filter, ExportResult resultXML)
        {
            // Hands over the filter's output and XSL paths, the application-wide XSL path and the
            // HTML flag with the raw export data.
            VMTools.createXMLFile(filter.OutputFilePath, filter.XSLFilePath, AppSettings.Instance.XslPath, filter.GenerateHTMLFile, resultXML.ExportData);
        }

        public string GetInputGesture()
        {
            // The key gesture and its display text are both F8.
            return "F8";
        }
        public string GetInputGestureText()
        {
            return "F8";
        }

        public object GetIcon()
        {
            return new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NodeExportClient.xtmodule;component/Icons/document_text_16.png")) };
        }

        public IconType GetIconType()
        {
            return IconType.Picto;
        }
    }
}
