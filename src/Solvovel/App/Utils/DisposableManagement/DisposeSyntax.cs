using System;
using System.Diagnostics;
using Solvovel.App.Components.Links;
using RSG;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Solvovel.App.Utils.DisposableManagement
{
    /// <summary>
    /// Ties disposables to the lifetime of an owner, whether a provider, a component's game object
    /// or a link node's root.
    /// </summary>
    public static class DisposeSyntax
    {
        #region manage disposables by attaching them to host objects

        /// <summary>
        /// Привязываем исполнителя освобождения ресурса к дочернему объекту.
        /// Каскадный вызов.
        /// </summary>
        /// <typeparam name="T">Тип исполнителя освобождения ресурса.</typeparam>
        /// <param name="disposable">Исполнитель освобождения ресурса.</param>
        /// <param name="master">Объект, освобождающий ресурсы.</param>
        /// <returns>Исполнитель освобождения ресурса.</returns>
        public static T DisposeWith<T>(this T disposable, IDisposeProvider master)
            where T : IDisposable
        {
            // Removing the handler first keeps it subscribed once, however many disposables are
            // attached.
            master.OnDispose -= DisposeProviderHandler;
            master.OnDispose += DisposeProviderHandler;

            master.Collection.Add(disposable);

            return disposable;
        }

        /// <summary>
        /// Привязка исполнителя освобождения ресурса к игровому объекту.
        /// Каскадный вызов.
        /// </summary>
        /// <typeparam name="T">Тип исполнителя освобождения ресурса.</typeparam>
        /// <param name="disposable">Исполнитель освобождения ресурса.</param>
        /// <param name="master">Игровой объект, чьи ресурсы освобождает исполнитель.</param>
        /// <returns>Исполнитель освобождения ресурса.</returns>
        public static T DisposeWith<T>(this T disposable, MonoBehaviour master)
            where T : IDisposable
        {
            // Adds a ComponentDisposeProvider to the game object if none exists, so the items are
            // disposed when that object is destroyed.
            IDisposeProvider clearer = master.gameObject.RequireComponent<ComponentDisposeProvider>();
            return disposable.DisposeWith(clearer);
        }

        /// <summary>
        /// The owner-first form: ties the disposable to the game object's life, as the
        /// disposable-first form does.
        /// </summary>
        /// <param name="master">Игровой объект, чьи ресурсы освобождает исполнитель.</param>
        /// <param name="disposable">Исполнитель освобождения ресурса.</param>
        public static void DisposeWith(this MonoBehaviour master, IDisposable disposable)
        {
            disposable.DisposeWith(master);
        }

        /// <summary>
        /// Привязка исполнителя освобождения ресурса к модели игрового объекта.
        /// Каскадный вызов.
        /// </summary>
        /// <typeparam name="T">Тип исполнителя освобождения ресурса.</typeparam>
        /// <param name="disposable">Исполнитель освобождения ресурса.</param>
        /// <param name="master">Модель игрового объекта, чьи ресурсы освобождает исполнитель.</param>
        /// <returns>Исполнитель освобождения ресурса.</returns>
        public static T DisposeWith<T>(this T disposable, LinkNode master)
            where T : IDisposable
        {
            // Uses the node's root game object, so SetRoot must have been called before this.
            IDisposeProvider clearer = master.Root.gameObject.RequireComponent<ComponentDisposeProvider>();
            return disposable.DisposeWith(clearer);
        }

        /// <summary>
        /// Освобождение ресурсов исполнителя, привязанного к указанному объекту.
        /// 
        /// Всегда успешен.
        /// </summary>
        /// <param name="master">Объект, с которым связан исполнитель освобождения ресурсов.</param>
        public static void DisposeBy(IDisposeProvider master)
        {
            // Unsubscribing before disposal lets the owner be reused: a later DisposeWith
            // subscribes afresh with an empty collection.
            master.OnDispose -= DisposeProviderHandler;
            master.Collection.Dispose();
        }

        /// <summary>
        /// Освобождение ресурсов исполнителя, привязанного к указанному объекту.
        /// 
        /// Отменяет операцию в случае отсутствия исполнителя связанного с объектом.
        /// </summary>
        /// <param name="master">Игровой объект, ресурсы которого требуется освободить.</param>
        public static void DisposeBy(this MonoBehaviour master)
        {
            IDisposeProvider provider = master.gameObject.GetComponent<ComponentDisposeProvider>();
            // Does nothing when the object never had a provider attached.
            provider.May(DisposeBy);
        }

        /// <summary>
        /// Освобождение ресурсов исполнителя, привязанного к указанному объекту.
        /// 
        /// Отменяет операцию в случае отсутствия исполнителя связанного с объектом.
        /// </summary>
        /// <param name="master">Модель игрового объекта, ресурсы которого требуется освободить.</param>
        public static void DisposeBy(this LinkNode master)
        {
            IDisposeProvider provider = master.Root.gameObject.GetComponent<ComponentDisposeProvider>();
            provider.May(DisposeBy);
        }

        /// <summary>
        /// Cancels the promise when the game object is destroyed, so a chain started for a view
        /// stops with it. A promise settled by then is left as it is.
        /// </summary>
        /// <param name="promise">The promise to cancel.</param>
        /// <param name="master">The object whose destruction cancels it.</param>
        /// <returns>The promise.</returns>
        public static T CancelWith<T>(this T promise, MonoBehaviour master)
            where T : ICancelable
        {
            new DeferredDisposable(promise.Cancel).DisposeWith(master);
            return promise;
        }

        /// <summary>
        /// Обработчик события освобождения ресурса исполнителя, обеспечивающий привязку указанного объекта.
        /// Приводит к вызову события с привязкой.
        /// </summary>
        /// <param name="master">Объект привязки результатов вызова.</param>
        private static void DisposeProviderHandler(IDisposeProvider master)
        {
            DisposeBy(master);
        }

        /// <summary>
        /// Подтверждение факта наличия не освобожденных ресурсов.
        /// </summary>
        /// <param name="master">Владелец утекших ресурсов.</param>
        [Conditional("DEBUG")]
        private static void PrintLeackInfo(IDisposeProvider master)
        {
            UnityEngine.Debug.LogError("Someone forgot to dispose associated objects. Master debug info: " + master.GetDebugInfo());
        }

        #endregion
    }
}
