using System;
using TELVEVIO.LC.Device.Configurations;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using TELVEVIO.LC.Device.Interfaces;

namespace TELVEVIO.LC.Example
{
    /// <summary>
    /// Names a device through its Identity object and reads the object's packet back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var identity = CreateIdentity();
            // VendorID is a UINT, so the text "42" becomes the two little-endian bytes 2A 00 at
            // the start of the packet.
            identity.GetInstanceAttribute(1).DataType.Value = "42";

            var config = new DeviceConfiguration(1);
            // The configuration holds objects by Key, and a second object with the same key is
            // refused.
            config.AddConfigObject(identity);
            config.DeviceNameChanged += (sender, args) => Console.WriteLine("DeviceNameChanged: {0}", config.DeviceName);
            // This writes the Identity object's AssignedName, raises DeviceNameChanged once and
            // makes the configuration dirty.
            config.DeviceName = "Line1";
            Console.WriteLine("IsDirty: {0}", config.IsDirty);

            var packet = identity.ToPacket();
            Console.WriteLine("Packet: {0}", BitConverter.ToString(packet));

            // FromPacket reads into attributes that already exist, so the read-back object needs
            // the same attributes, types and order.
            var readBack = CreateIdentity();
            readBack.FromPacket(packet);
            Console.WriteLine("Read back: VendorID={0}, AssignedName={1}",
                readBack.GetInstanceAttribute(1).DataType.Value,
                readBack.GetInstanceAttribute(ConstDefs.IdentityIDs.AssignedName).DataType.Value);
        }

        private static CIPObject CreateIdentity()
        {
            var identity = new CIPObject { ClassCode = 0x01, InstanceId = 1 };
            var vendorId = new CIPAttribute(identity) { Id = 1, Name = "VendorID" };
            vendorId.DataType = new CIPDigital<ushort>(vendorId) { TypeName = "UINT" };
            identity.AddInstanceAttribute(vendorId);
            var assignedName = new CIPAttribute(identity) { Id = ConstDefs.IdentityIDs.AssignedName, Name = "AssignedName" };
            assignedName.DataType = new CIPStringI(assignedName) { TypeName = "STRINGI", MaxLength = 32 };
            identity.AddInstanceAttribute(assignedName);
            return identity;
        }
    }
}
