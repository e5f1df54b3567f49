/*
 * Event data carrying an IsolatedStorageException, which the constructor stores in the settable
 * Error property.
 */
using System;
using System.IO.IsolatedStorage;

namespace MelraRel.Android.GameFramework
{
    public class IsolatedStorageExceptionEventArgs : EventArgs
    {
        public IsolatedStorageException Error { get; set; }

        public IsolatedStorageExceptionEventArgs(IsolatedStorageException e)
        {
            Error = e;
        }
    }
}
