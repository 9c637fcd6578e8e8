/*
 * Checks through xUnit how a device configuration stores CIP objects under string keys, mirrors
 * its device name in the identity object, and reports name, dirty and configuration changes
 * through events. Each test starts from a configuration holding one identity object, with handlers
 * that count name changes and record each dirty flag value in order.
 */
using System;
using System.Collections.Generic;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Configurations;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using Xunit;

namespace TELVEVIO.LC.Tests
{
    public class DeviceConfigurationTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so these fields and the
        /// handlers hooked up in the constructor start fresh each time.
        /// </summary>
        private readonly DeviceConfiguration config_ = new DeviceConfiguration(1);
        private readonly CIPObject identity_ = Cip.Identity();
        private readonly List<bool> dirtyChanges_ = new List<bool>();
        private int nameChanges_;

        public DeviceConfigurationTests()
        {
            config_.AddConfigObject(identity_);
            config_.DeviceNameChanged += (sender, args) => nameChanges_++;
            config_.WorkingConfigDirtyChanged += (sender, args) => dirtyChanges_.Add(args.Value);
        }

        [Fact]
        public void ObjectsAreAddedFoundAndRemovedByKey()
        {
            var lcObject = new CIPObject { ClassCode = 0x64, InstanceId = 1 };
            config_.AddConfigObject(lcObject);
            Assert.Same(identity_, config_.GetConfigObject("0001"));
            Assert.Same(lcObject, config_.GetConfigObject("00640001"));
            Assert.Null(config_.GetConfigObject("0099"));
            Assert.Throws<LcException>(() => config_.AddConfigObject(Cip.Identity()));
            Assert.Throws<ArgumentNullException>(() => config_.AddConfigObject(null));

            // Removal with the shorter key "0064" throws, while the full "00640001" removes the
            // object, after which the shorter key finds nothing.
            Assert.Throws<LcException>(() => config_.RemoveConfigObject("0064"));
            config_.RemoveConfigObject("00640001");
            Assert.Null(config_.GetConfigObject("0064"));
        }

        [Fact]
        public void DeviceNameFollowsTheAssignedName()
        {
            config_.DeviceName = "Line1";
            // Assigning the same name twice must raise one name change and one dirty value of
            // true.
            config_.DeviceName = "Line1";
            Assert.Equal("Line1", identity_.GetInstanceAttribute(15).DataType.Value);
            Assert.Equal(1, nameChanges_);
            Assert.Equal(new[] { true }, dirtyChanges_);

            identity_.GetInstanceAttribute(15).DataType.Value = "Line2";
            // Writing attribute 15 directly flows back into DeviceName and raises a second name
            // change; writing attribute 1 raises none.
            identity_.GetInstanceAttribute(1).DataType.Value = "42";
            Assert.Equal("Line2", config_.DeviceName);
            Assert.Equal(2, nameChanges_);

            // Assert.Throws matches the exact type, so reading the name with no identity object
            // added must throw plain Exception.
            Assert.Throws<Exception>(() => new DeviceConfiguration(2).DeviceName);
        }

        [Fact]
        public void ConfigurationChangedMarksTheConfigurationDirty()
        {
            var changes = 0;
            config_.ConfigurationChanged += (sender, args) => changes++;
            config_.OnConfigurationChanged(identity_, EventArgs.Empty);
            Assert.Equal(1, changes);
            Assert.Equal(1, nameChanges_);
            Assert.True(config_.IsDirty);
            config_.IsDirty = false;
            // The dirty event fires on each change of the flag, so clearing it appends false after
            // the earlier true.
            Assert.Equal(new[] { true, false }, dirtyChanges_);
        }

        [Fact]
        public void CleanupDetachesAndEmptiesTheConfiguration()
        {
            config_.Cleanup();
            identity_.GetInstanceAttribute(15).DataType.Value = "Line3";
            Assert.Equal(0, nameChanges_);
            Assert.Null(config_.GetConfigObject("0001"));
        }
    }
}
