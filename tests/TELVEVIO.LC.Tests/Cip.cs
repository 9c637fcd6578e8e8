using System;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using TELVEVIO.LC.Device.Interfaces;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Tests
{
    /// <summary>
    /// Builds objects, files and their parts the way a caller of the library joins them.
    /// </summary>
    internal static class Cip
    {
        public static CIPAttribute AddAttribute(CIPObject obj, int id, string name, Func<ICIPBase, ICIPDataType> createDataType)
        {
            var attribute = new CIPAttribute(obj) { Id = id, Name = name };
            // The data type is made after the attribute so it can take the attribute as parent,
            // which fixes its FullName.
            attribute.DataType = createDataType(attribute);
            // Throws LcException when the object already has an attribute with this Id.
            obj.AddInstanceAttribute(attribute);
            return attribute;
        }

        public static CIPField AddField(CIPFile file, int id, string name, Func<ICIPBase, ICIPDataType> createDataType)
        {
            var field = new CIPField(file) { Id = id, Name = name };
            field.DataType = createDataType(field);
            file.AddField(field);
            return field;
        }

        public static CIPDigital<T> Digital<T>(ICIPBase parent, string typeName, string value = "0") where T : struct, IComparable
        {
            return new CIPDigital<T>(parent) { TypeName = typeName, Value = value };
        }

        /// <summary>
        /// An array of count USINT entries, each registered by full name in the owning object.
        /// </summary>
        public static CIPArray UsintArray(ICIPBase parent, ConfigObject owner, int count)
        {
            var array = new CIPArray(parent) { TypeName = "ARRAY" };
            for (uint i = 0; i < count; i++)
            {
                var entry = Digital<byte>(array, "USINT");
                array.AddElement(i, entry);
                // Without this, GetValue and SetValue on full names such as .../ARRAY/0USINT
                // throw.
                owner.AddToCIPDataTypeMap(entry);
            }
            return array;
        }

        public static CIPObject Identity()
        {
            var identity = new CIPObject { ClassCode = 0x01, InstanceId = 1 };
            // Digital starts every value at "0" unless given another.
            AddAttribute(identity, 1, "VendorID", parent => Digital<ushort>(parent, "UINT"));
            AddAttribute(identity, ConstDefs.IdentityIDs.AssignedName, "AssignedName",
                parent => new CIPStringI(parent) { TypeName = "STRINGI", MaxLength = 32 });
            return identity;
        }
    }
}
