using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using TELVEVIO.LC.Logger;
using TELVEVIO.LC.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TELVEVIO.LC.Device.Configurations
{
    /// <summary>
    /// Holds one device's config objects by key, raises name and change events, and tracks unsaved
    /// changes through IsDirty.
    /// </summary>
    public class DeviceConfiguration: IDeviceConfiguration
    {
        public int WindowId { get; private set; }
        private bool isCleaned_ = false;
        public DeviceConfiguration(int windowId)
        {
            this.WindowId = windowId;
        }

        #region Public methods
        /// <summary>
        /// To add a new CIP object into working config
        /// </summary>
        /// <param name="configObject">CIP object to be added</param>
        public void AddConfigObject(IConfigObject configObject)
        {
            if (configObject == null)
            {
                throw new ArgumentNullException("configObject");
            }

            string key = configObject.Key;

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new LcException(this.ToString(), "The key for configure object is null");
            }

            // Keys must be unique; adding an existing key throws and keeps the earlier object.
            if (WorkingConfig.ContainsKey(key))
            {
                throw new LcException(this.ToString(), string.Format("The key \"{0}\" is already exist.", key));
            }
            WorkingConfig.Add(key, configObject);

            // Add handler for later changes.
            if (configObject.Key.StartsWith(ConfigObjectKeys.IdentityObj))
            {
                // Only identity objects are hooked, so that changes to the assigned name can raise
                // DeviceNameChanged.
                configObject.PropertyChanged += IdentityObject_PropertyChanged;
            }
        }

        /// <summary>
        /// To get the CIP object whose key starts with the passed parameter
        /// </summary>
        /// <param name="partialKey">Start portion of the key</param>
        /// <returns>The object found or null</returns>
        public IConfigObject GetConfigObject(string partialKey)
        {
            // Returns the first key, in dictionary enumeration order, that starts with partialKey.
            // If several keys share the prefix, only one is ever found.
            string keyToLookup = this.WorkingConfig.Keys.ToList().Find(item => item.StartsWith(partialKey));
            if (keyToLookup == null)
            {
                return null;
            }

            if (!WorkingConfig.ContainsKey(keyToLookup))
            {
                return null;
            }
            return WorkingConfig[keyToLookup];
        }

        public IEnumerator GetEnumerator()
        {
            return WorkingConfig.Values.GetEnumerator();
        }

        /// <summary>
        /// To release the instance
        /// </summary>
        public void Cleanup()
        {
            // Cleanup runs at most once; later calls return at once.
            if (isCleaned_)
            {
                return;
            }
            LcLogger.DebugFormat(this.ToString(), "Enter into Cleanup({0})", this.WindowId);
            if (workingConfig_ != null)
            {
                foreach (var item in workingConfig_.Values)
                {
                    if (item.Key.StartsWith(ConfigObjectKeys.IdentityObj))
                    {
                        // The handler is detached before cleanup so the object no longer calls
                        // back into this configuration.
                        item.PropertyChanged -= IdentityObject_PropertyChanged;
                    }
                    item.Cleanup();
                }
                workingConfig_.Clear();
                // Setting the field to null means a later access to WorkingConfig creates a fresh
                // empty dictionary.
                workingConfig_ = null;
            }
            isCleaned_ = true;
            LcLogger.DebugFormat(this.ToString(), "Exit Cleanup({0})", this.WindowId);
        }
        #endregion
        #region Properties
        private bool isWorkingConfigDirty_ = false;
        /// <summary>
        /// Dirty flag of device instance
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return isWorkingConfigDirty_;
            }
            set
            {
                // WorkingConfigDirtyChanged is raised only when the flag actually flips.
                if (isWorkingConfigDirty_ != value)
                {
                    isWorkingConfigDirty_ = value;
                    OnConfigDirtyChanged(new BoolEventArgs(value));
                }
            }
        }
        #endregion
        #region Private & Protected fields
        /// <summary>
        /// Event notify device configuration dirty flag be changed
        /// </summary>
        public event EventHandler<IBoolEventArgs> WorkingConfigDirtyChanged;
        /// <summary>
        /// Private method to notify event receiver that device configuration dirty flag be changed
        /// </summary>
        /// <param name="args">The new dirty flag</param>
        private void OnConfigDirtyChanged(IBoolEventArgs args)
        {
            if (WorkingConfigDirtyChanged != null)
            {
                WorkingConfigDirtyChanged(this, args);
            }
        }
        /// <summary>
        /// Collection of CIP objects with a key for each
        /// </summary>
        private Dictionary<string, IConfigObject> workingConfig_ = null;
        /// <summary>
        /// Protected properity for workingConfig_
        /// </summary>
        protected Dictionary<string, IConfigObject> WorkingConfig
        {
            get
            {
                return this.workingConfig_ ?? (this.workingConfig_ = new Dictionary<string, IConfigObject>());
            }
        }

        #region ConfigurationChanged
        /// <summary>
        /// Event notify device configuration be changed
        /// </summary>
        public event EventHandler<EventArgs> ConfigurationChanged;
        /// <summary>
        /// Public method to notify event receiver that device configuration be changed
        /// </summary>
        /// <param name="sender">The IDeviceInstance</param>
        /// <param name="args">IPropertyChangedEventArgs raised for indicate which property changed in the device configuration</param>
        public void OnConfigurationChanged(object sender, EventArgs args)
        {
            if (this.ConfigurationChanged != null)
            {
                this.ConfigurationChanged(this, args);
            }
            // Every configuration change also raises DeviceNameChanged and marks the configuration
            // dirty.
            this.OnDeviceNameChanged(sender, args);
            this.IsDirty = true;
        }
        #endregion
        #endregion
        #region Device configuration members
        #region DeviceName
        /// <summary>
        /// To remove an object from working config
        /// </summary>
        /// <param name="partialKey">Key of the object to remove</param>
        public void RemoveConfigObject(string partialKey)
        {
            // An exact key is needed here, unlike the prefix lookup in GetConfigObject.
            if (!WorkingConfig.ContainsKey(partialKey))
            {
                throw new LcException(this.ToString(), string.Format("The key \"{0}\" isn't exist.", partialKey));
            }
            // The identity handler added in AddConfigObject is detached with the object.
            WorkingConfig[partialKey].PropertyChanged -= IdentityObject_PropertyChanged;
            WorkingConfig.Remove(partialKey);
        }

        /// <summary>
        /// Name of a device
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Throws if no identity object has been added.
                return this.AssignedName.Value;
            }
            set
            {
                var data = this.AssignedName.Value;
                if (data.EqualsOrdinal(value))
                {
                    return;
                }
                this.AssignedName.Value = value;
                // Setting the name marks the configuration dirty directly, whether or not any
                // change event fires.
                this.IsDirty = true;
            }
        }

        private ICIPDataType AssignedName
        {
            get
            {
                ICIPObject identityObject = this.GetConfigObject(ConfigObjectKeys.IdentityObj) as ICIPObject;
                if (identityObject == null)
                {
                    throw new Exception("Get identity object failed.");
                }
                return identityObject.GetInstanceAttribute(ConstDefs.IdentityIDs.AssignedName).DataType;
            }
        }
        /// <summary>
        /// Event notify device name be changed
        /// </summary>
        public event EventHandler<EventArgs> DeviceNameChanged;
        /// <summary>
        /// Public method to check device name attribute has been modified or not
        /// </summary>
        /// <param name="sender">Data type instance that changed</param>
        /// <param name="args">Event arguments</param>
        public void IdentityObject_PropertyChanged(object sender, EventArgs args)
        {
            ICIPDataType dataType = sender as ICIPDataType;
            if (dataType != null)
            {
                ICIPAttribute attribute = dataType.Parent as ICIPAttribute;
                // Only changes to the assigned name attribute are forwarded; all other identity
                // attributes are ignored.
                if (attribute == null || attribute.Id != ConstDefs.IdentityIDs.AssignedName)
                {
                    return;
                }
                this.OnDeviceNameChanged(sender, args);
            }
        }

        public void OnDeviceNameChanged(object sender, EventArgs args)
        {
            if (this.DeviceNameChanged != null)
            {
                this.DeviceNameChanged(sender, args);
            }
        }
        #endregion
        #endregion
    }
}
