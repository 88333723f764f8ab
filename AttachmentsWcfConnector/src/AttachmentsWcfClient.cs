/*
 * Implements the attachments interface on the client side by forwarding each call over a WCF
 * channel to the attachment service. Every call except IsAvailable sends the current _handle,
 * which SetSessionData sets. The constructor picks the host address from settings and builds one
 * channel factory for the "Attachments/" path. The _channel property keeps reusing one channel
 * while calls arrive within the keep-alive interval, and makes a new one after an idle gap or a
 * fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using AttachmentsInterface.WcfIntefaces;
using WCFConnector2;
using AttachmentsInterface.DataContracts;
using DalteRen;
using System.Configuration;

namespace AttachmentsWcfConnector
{
    public class AttachmentsWcfClient :  WcfClientBase, AttachmentsInterface.IAttachments
    {
        protected ChannelFactory<IAttachmentService> _factory;
        protected IAttachmentService _channelInstance;

        protected IAttachmentService _channel
        {
            get
            {
                // A new channel is made when the last call is older than the keep-alive interval.
                // Because _lastClientActicity starts at DateTime.MinValue, the first access always
                // creates one.
                if (DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();

                    ((ICommunicationObject)_channelInstance).Faulted +=
                        (o, a) =>
                        {
                            // Resetting to MinValue makes the next access build a fresh channel
                            // instead of reusing the faulted one.
                            _lastClientActicity = DateTime.MinValue;
                        };
                }

                // Every access refreshes the timestamp, so the keep-alive window counts from the
                // latest call rather than from when the channel was created.
                _lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }
        protected DateTime _lastClientActicity = DateTime.MinValue;

        public AttachmentsWcfClient()
        {
            // A non-empty HostHttpAddress takes priority, and HostBaseAdress is used otherwise.
            if (string.IsNullOrEmpty(WcfShared.WcfShared.Setting("HostHttpAddress")))
            {
                BaseAddress = WcfShared.WcfShared.Setting("HostBaseAdress");
            }
            else
            {
                BaseAddress = WcfShared.WcfShared.Setting("HostHttpAddress");
            }

            // The factory is built once here, and all later channels come from it.
            _factory = CreateChannelFactory<IAttachmentService>("Attachments/");
        }

        public int AddAttachmentType(AttachmentTypeData attachmentType)
        {
            return _channel.AddAttachmentType(_handle, attachmentType);
        }

        public void DeleteAttachmentType(int attachmentTypeId)
        {
            _channel.DeleteAttachmentType(_handle, attachmentTypeId);
        }

        public void EditAttachmentType(AttachmentTypeData attachmentType)
        {
            _channel.EditAttachmentType(_handle, attachmentType);
        }

        public IEnumerable<AttachmentTypeData> GetAttachmentTypes()
        {
            return _channel.GetAttachmentTypes(_handle);
        }

        public void SetSessionData(object sessionData)
        {
            // Unboxing needs a boxed int. Any other type throws InvalidCastException, and null
            // throws NullReferenceException.
            _handle = (int)sessionData;
        }

        public IEnumerable<AttachmentInfoData> GetNodeAttachmentInfos(int nodeID, bool withParents)
        {
            return _channel.GetNodeAttachmentInfos(_handle, nodeID,withParents);
        }

        public bool IsAvailable()
        {
            // This is the only call that sends no session handle.
            return _channel.IsAvailable();
        }

        public byte[] GetFile(int fileID)
        {
            return _channel.GetFile(_handle,fileID);
        }

        public int AddAttachment(AttachmentInfoData info, byte[] fileData)
        {
            return _channel.AddAttachment(_handle, info, fileData);
        }

        public void DeleteAttachment(int attachmentID)
        {
            _channel.DeleteAttachment(_handle, attachmentID);
        }

        public IEnumerable<AttachmentInfoData> GetVersions(int attachmentID)
        {
            return _channel.GetVersions(_handle, attachmentID);
        }

        public void CheckoutAttachment(int attachmentID,bool undo)
        {
            _channel.CheckoutAttachment(_handle, attachmentID, undo);
        }

        public IEnumerable<AttachmentInfoData> GetEmployeeAttachmentInfos(int employeeID)
        {
            return _channel.GetEmployeeAttachmentInfos(_handle, employeeID);
        }

        public IEnumerable<AttachmentInfoData> GetSessionAttachmentInfos(int sessionID)
        {
            return _channel.GetSessionAttachmentInfos(_handle, sessionID);
        }
    }
}
