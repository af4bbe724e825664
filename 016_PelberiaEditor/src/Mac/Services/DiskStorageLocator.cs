/*
 * Disk storage locator rooted at the executing assembly's file location, passed with the storage
 * manager to the base.
 */
using System;
using System.Reflection;
using Pelberia.Data.Storage;

namespace Pelberia.Editor.Mac.Services
{
    public class DiskStorageLocator : Pelberia.Editor.Services.LocalData.DiskStorageLocator
    {
        public DiskStorageLocator(IStorageManager storageManager)
            : base(new Uri(Assembly.GetExecutingAssembly().Location), storageManager)
        {
        }
    }
}
