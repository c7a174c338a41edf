/*
 * Set-like list of disposables that disposes all its members at once and then empties itself, so
 * it can be filled and disposed again.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;

namespace Solvovel.App.Utils.DisposableManagement
{
    /// <summary>
    /// Колекция disposable-объектов, при освобождении этой колекции, освобождаются и
    /// остальные объекты.
    /// </summary>
    public class DisposableCollection : IDisposable
    {
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public DisposableCollection()
        {}

        #region IDisposable Members

        public void Dispose()
        {
            _disposables.Foreach(x => x.Dispose());
            // Clearing after disposal keeps a second Dispose from reaching the same objects twice.
            _disposables.Clear();
        }

        #endregion

        public void Add(IDisposable disposable)
        {
            // Null items and items already present (by Equals) are ignored, so an object added
            // twice is disposed once.
            if (disposable != null && !_disposables.Contains(disposable))
            {
                _disposables.Add(disposable);
            }
        }

        public bool Remove(IDisposable disposable)
        {
            return _disposables.Remove(disposable);
        }

        public bool Contains(IDisposable disposable)
        {
            return _disposables.Contains(disposable);
        }

        /// <summary>
        /// Both operators change the left collection and return it, so c += x keeps the same
        /// instance.
        /// </summary>
        public static DisposableCollection operator +(DisposableCollection leftHand, IDisposable rightHand)
        {
            leftHand.Add(rightHand);
            return leftHand;
        }

        public static DisposableCollection operator -(DisposableCollection leftHand, IDisposable rightHand)
        {
            leftHand.Remove(rightHand);
            return leftHand;
        }
    }
}
