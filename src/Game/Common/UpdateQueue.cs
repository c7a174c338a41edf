/*
 * Keeps three intrusive rings of objects, one each for per-frame, late-frame and fixed-step
 * updates, and runs every object in a ring once per call of Update, LateUpdate or FixedUpdate.
 * Each object carries its own next and prev links, so a ring is a circular doubly linked list:
 * head marks where a pass starts and ends, and a non-null prev means the object is queued. The
 * static Add, Insert, Remove and Clear methods edit a ring and keep its current pointer valid.
 * This lets objects join, move or leave a ring from inside their own update without breaking the
 * pass in progress. Begin creates a persistent host GameObject whose UpdateQueueMonoBehaviour
 * component forwards Unity's three update callbacks.
 */
using Game.Core;
using UnityEngine;
using System;

namespace Game.Common
{
    public class UpdateQueue : Service, IUpdateQueue, ILateUpdateQueue, IFixedUpdateQueue
    {

        /// <summary>
        /// Shared by every instance, so Begin creates at most one host object while the previous
        /// one still exists.
        /// </summary>
        private static GameObject gameObj;
        /// <summary>
        /// Set by each constructor call, so the overloads without a queue argument act on the most
        /// recently constructed UpdateQueue and need one to have been constructed.
        /// </summary>
        private static UpdateQueue _instance;

        public UpdateQueue()
        {
            _instance = this;
        }

        /// <summary>
        /// Creates the host object only when none exists yet, so calling Begin again is a no-op.
        /// </summary>
        public override void Begin()
        {
            if (gameObj == null)
            {
                gameObj = new GameObject();
                gameObj.name = "UpdateQueueGO";
                gameObj.AddComponent<UpdateQueueMonoBehaviour>();
                // Keeps the host alive across scene loads, so the rings keep being driven after a
                // scene change.
                GameObject.DontDestroyOnLoad(gameObj);
            }
        }

        /// <summary>
        /// Destroys the host but leaves the reference in place. Unity's overloaded equality reports
        /// a destroyed object as null, so a later Begin can build a new host once the destruction
        /// has taken effect.
        /// </summary>
        public override void End()
        {

            if (gameObj != null)
            {
                GameObject.Destroy(gameObj);
            }

        }

        #region IUpdatable

        /// <summary>
        /// Add sets prev when an object joins, and Remove and Clear reset it to null, so a non-null
        /// prev means the object sits in a ring of this kind.
        /// </summary>
        public static bool IsUpdating(IUpdatable updatable)
        {
            return updatable.prev != null;
        }

        /// <summary>
        /// Runs every queued object once, starting at head and following next until the walk wraps
        /// back to head. queue.current names the object being run, and Remove and Insert move it to
        /// the successor when they unlink that object. After each DoUpdate the loop compares
        /// current with the object it just ran to decide whether to step to next or resume at the
        /// object current now names. Example: in ring A, B, C, B removes itself, so current becomes
        /// C. C still runs this pass, then C.next is A, the head, and the loop ends.
        /// </summary>
        public static void Update(IUpdateQueue queue)
        {

            IUpdatable updatable = queue.head;

            if (updatable != null)
            {

                do
                {
                    // Set before the call so that a removal or move of this object from inside
                    // DoUpdate redirects current to its successor.
                    queue.current = updatable;
                    // An exception is logged and the pass goes on, so one failing object does not
                    // stop the rest.
                    try
                    {
                        updatable.DoUpdate();
                    }catch(Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }

                    IUpdatable current = queue.current;

                    // An unchanged current means the first object is still linked where it was, so
                    // the walk can continue from its next.
                    if(current == updatable)
                    {

                        IUpdatable next = updatable.next;

                        // A ring of one links the object to itself, so there is nothing more to
                        // run.
                        if (next != updatable)
                        {

                            queue.current = next;

                            do
                            {
                                try
                                {
                                    next.DoUpdate();
                                }catch(Exception e)
                                {
                                    UnityEngine.Debug.LogException(e);
                                }

                                // If current still equals the object just run, the walk steps
                                // along the ring. Otherwise that object was unlinked or moved and
                                // current already names the successor, which is taken without
                                // advancing. If the ring was emptied, next becomes null, which
                                // matches the null head and ends the loop.
                                current = queue.current;

                                if (current == next)
                                {
                                    next = next.next;
                                    queue.current = next;
                                }else
                                {
                                    next = current;
                                }

                            } while (next != queue.head); //flag for loop break when the queue is empty

                        }

                        // Every path through the inner walk ends the pass; the outer loop repeats
                        // only when the very first object left or moved.
                        break;

                    }else if(current == null)
                    {
                        // A null current means the ring was emptied during the first call, either
                        // by removing its only object or by Clear.
                        break;
                    }else
                    {
                        // The first object was unlinked or moved, and current is its old
                        // successor. That successor is the new head when the old head was removed,
                        // so the pass restarts from it.
                        updatable = current;
                    }

                } while (true);

            }

        }

        /// <summary>
        /// Adds to the ring of the most recently constructed UpdateQueue.
        /// </summary>
        public static void AddToUpdateQueue(IUpdatable updatable)
        {
            AddToUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Appends the object at the tail, just before head. Objects added during a pass are still
        /// reached in that pass, because the walk only stops on returning to head.
        /// </summary>
        public static void AddToUpdateQueue(IUpdateQueue queue, IUpdatable updatable)
        {

            // An object already linked is left where it is, so repeated adds are harmless and
            // cannot create a second entry.
            if (updatable.prev == null)
            {

                IUpdatable head = queue.head;

                if (head != null)
                {

                    // In a circular ring the last object is head.prev, and the new object is
                    // spliced between it and head. Example: ring A, B with head A becomes A, B, X.
                    IUpdatable last = head.prev;

                    last.next = updatable;
                    head.prev = updatable;

                    updatable.next = head;
                    updatable.prev = last;

                }else
                {
                    // A sole object links to itself both ways. This makes the ring non-empty and
                    // gives IsUpdating a non-null prev.
                    updatable.next = updatable;
                    updatable.prev = updatable; //flag for updating check
                    queue.head = updatable;
                }

            }

        }

        /// <summary>
        /// Uses the ring of the most recently constructed UpdateQueue.
        /// </summary>
        public static void InsertToUpdateQueue(IUpdatable updatable, IUpdatable beforeUpdatable)
        {
            InsertToUpdateQueue(_instance, updatable, beforeUpdatable);
        }

        /// <summary>
        /// Places updatable immediately before beforeUpdatable, which must already be linked in
        /// this ring. If beforeUpdatable was the head, updatable becomes the head and so runs
        /// first. A linked updatable is unlinked and relinked; an unlinked one is simply spliced
        /// in.
        /// </summary>
        public static void InsertToUpdateQueue(IUpdateQueue queue, IUpdatable updatable, IUpdatable beforeUpdatable)
        {

            IUpdatable head = queue.head;
            IUpdatable prev = updatable.prev;
            IUpdatable next;

            if (prev != null)
            {

                // A linked head is never moved. Returning here also spares the unlink below from
                // having to pick a new head.
                if (updatable == head)
                {
                    return;
                }

                next = updatable.next;

                // Already in the requested place, so only the head may need to change.
                if(next == beforeUpdatable)
                {
                    if (head == beforeUpdatable)
                    {
                        queue.head = updatable;
                    }
                    return;
                }

                // Moving the object being run hands current to its old successor, so Update
                // continues from there instead of following the object to its new place.
                if (updatable == queue.current)
                {
                    queue.current = next;
                }

                // Unlinks from the old position before splicing in; the object's own links are
                // overwritten below.
                prev.next = next;
                next.prev = prev;

            }

            // Splices in between beforeUpdatable and its predecessor.
            prev = beforeUpdatable.prev;

            prev.next = updatable;
            beforeUpdatable.prev = updatable;
            updatable.next = beforeUpdatable;
            updatable.prev = prev;

            // Compares against the head read at entry. No unlink above can have changed it,
            // because a linked head returns early.
            if (head == beforeUpdatable)
            {
                queue.head = updatable;
            }

        }

        /// <summary>
        /// Uses the ring of the most recently constructed UpdateQueue.
        /// </summary>
        public static void RemoveFromUpdateQueue(IUpdatable updatable)
        {
            RemoveFromUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Unlinks the object and clears its links, so IsUpdating reports false and a later Add can
        /// queue it again. An unlinked object is ignored.
        /// </summary>
        public static void RemoveFromUpdateQueue(IUpdateQueue queue, IUpdatable updatable)
        {

            IUpdatable prev = updatable.prev;

            if (prev != null)
            {

                // prev pointing to the object itself means it is the only one, so the ring becomes
                // empty. Clearing current also makes a running Update stop.
                if (prev == updatable)
                {
                    
		    queue.head = null;
                    queue.current = null;

                }else
                {

                    IUpdatable next = updatable.next;

                    prev.next = next;
                    next.prev = prev;

                    // Removing the head moves the start of the ring to the successor, which also
                    // becomes the point where a running pass stops.
                    if (queue.head == updatable)
                    {
                        queue.head = next;
                    }

                    // A running pass resumes at the successor instead of skipping it.
                    if (queue.current == updatable)
                    {
                        queue.current = next;
                    }

                }

                        updatable.next = null;
                        updatable.prev = null;

            }

        }

        /// <summary>
        /// Empties the ring of the most recently constructed UpdateQueue.
        /// </summary>
        public static void ClearUpdateQueue()
        {
            ClearUpdateQueue(_instance);
        }

        /// <summary>
        /// Empties the ring and unlinks every object so each can be added again later. Clearing
        /// current first makes a pass that is running stop after the object it is in.
        /// </summary>
        public static void ClearUpdateQueue(IUpdateQueue queue)
        {

            queue.current = null;

            IUpdatable head = queue.head;

            if (head != null)
            {

                queue.head = null;

                // The successor is read before head's links are cleared. The walk stops on
                // reaching head again, so a ring of one skips the loop.
                IUpdatable next = head.next;

                head.prev = null;
                head.next = null;

                while (next != head)
                {
                    next.prev = null;
                    // Keeps the object whose next is cleared once the walk has moved past it.
                    IUpdatable prev = next;
                    next = next.next;
                    prev.next = null;
                }

            }

        }

        #endregion

        #region IUpdateQueue

        /// <summary>
        /// The explicit interface properties give each of the three rings its own head and current
        /// on this one object.
        /// </summary>
        IUpdatable IUpdateQueue.head
        {
            get;
            set;
        }

        IUpdatable IUpdateQueue.current
        {
            get;
            set;
        }

        /// <summary>
        /// Runs one per-frame pass over this object's own ring.
        /// </summary>
        public void Update()
        {
            Update((IUpdateQueue)this);
        }

        #endregion

        #region ILateUpdatable

        /// <summary>
        /// This region repeats the IUpdatable ring logic on a separate ring, linked through
        /// ILateUpdatable members and run from LateUpdate.
        /// </summary>
        public static bool IsLateUpdating(ILateUpdatable updatable)
        {
            return updatable.prev != null;
        }

        /// <summary>
        /// Same walk as Update but calling DoLateUpdate; current redirection and the restart after
        /// a removed first object work identically.
        /// </summary>
        public static void LateUpdate(ILateUpdateQueue queue)
        {

            ILateUpdatable updatable = queue.head;

            if (updatable != null)
            {

                do
                {
                    queue.current = updatable;
                    try
                    {
                        updatable.DoLateUpdate();
                    }catch(Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }

                    ILateUpdatable current = queue.current;

                    if(current == updatable)
                    {

                        ILateUpdatable next = updatable.next;

                        if (next != updatable)
                        {

                            queue.current = next;

                            do
                            {
                                try
                                {
                                    next.DoLateUpdate();
                                }catch(Exception e)
                                {
                                    UnityEngine.Debug.LogException(e);
                                }

                                current = queue.current;

                                if (current == next)
                                {
                                    next = next.next;
                                    queue.current = next;
                                }
                                else
                                {
                                    next = current;
                                }

                            } while (next != queue.head); //flag for loop break when the queue is empty

                        }

                        break;

                    }else if(current == null)
                    {
                        break;
                    }else
                    {
                        updatable = current;
                    }

                } while (true);

            }


        }

        public static void AddToLateUpdateQueue(ILateUpdatable updatable)
        {
            AddToLateUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Appends before head, ignoring an object whose prev is already set.
        /// </summary>
        public static void AddToLateUpdateQueue(ILateUpdateQueue queue, ILateUpdatable updatable)
        {

            if (updatable.prev == null)
            {

                ILateUpdatable head = queue.head;

                if (head != null)
                {

                    ILateUpdatable last = head.prev;

                    last.next = updatable;
                    head.prev = updatable;

                    updatable.next = head;
                    updatable.prev = last;

                }
                else
                {
                    updatable.next = updatable;
                    updatable.prev = updatable; //flag for updating check
                    queue.head = updatable;
                }

            }

        }

        public static void InsertToLateUpdateQueue(ILateUpdatable updatable, ILateUpdatable beforeUpdatable)
        {
            InsertToLateUpdateQueue(_instance, updatable, beforeUpdatable);
        }

        /// <summary>
        /// Moves or splices the object right before beforeUpdatable, with the same head and current
        /// handling as InsertToUpdateQueue.
        /// </summary>
        public static void InsertToLateUpdateQueue(ILateUpdateQueue queue, ILateUpdatable updatable, ILateUpdatable beforeUpdatable)
        {

            ILateUpdatable head = queue.head;
            ILateUpdatable prev = updatable.prev;
            ILateUpdatable next;

            if (prev != null)
            {

                if (updatable == head)
                {
                    return;
                }

                next = updatable.next;

                if (next == beforeUpdatable)
                {
                    if (head == beforeUpdatable)
                    {
                        queue.head = updatable;
                    }
                    return;
                }

                if (updatable == queue.current)
                {
                    queue.current = next;
                }

                prev.next = next;
                next.prev = prev;

            }

            prev = beforeUpdatable.prev;

            prev.next = updatable;
            beforeUpdatable.prev = updatable;
            updatable.next = beforeUpdatable;
            updatable.prev = prev;

            if (head == beforeUpdatable)
            {
                queue.head = updatable;
            }

        }

        public static void RemoveFromLateUpdateQueue(ILateUpdatable updatable)
        {
            RemoveFromLateUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Unlinks the object and clears its links; head and current move to the successor when
        /// they named it.
        /// </summary>
        public static void RemoveFromLateUpdateQueue(ILateUpdateQueue queue, ILateUpdatable updatable)
        {

            ILateUpdatable prev = updatable.prev;

            if (prev != null)
            {

                if (prev == updatable)
                {

		    queue.head = null;
                    queue.current = null;

                }else
                {

                    ILateUpdatable next = updatable.next;

                    prev.next = next;
                    next.prev = prev;

                    if (queue.head == updatable)
                    {
                        queue.head = next;
                    }

                    if (queue.current == updatable)
                    {
                        queue.current = next;
                    }

                }

                updatable.next = null;
                updatable.prev = null;

            }

        }

        public static void ClearLateUpdateQueue()
        {
            ClearLateUpdateQueue(_instance);
        }

        /// <summary>
        /// Clears current and head, then unlinks every object of the late ring.
        /// </summary>
        public static void ClearLateUpdateQueue(ILateUpdateQueue queue)
        {

            queue.current = null;

            ILateUpdatable head = queue.head;

            if (head != null)
            {

                queue.head = null;

                ILateUpdatable next = head.next;

                head.prev = null;
                head.next = null;

                while (next != head)
                {
                    next.prev = null;
                    ILateUpdatable prev = next;
                    next = next.next;
                    prev.next = null;
                }

            }

        }

        #endregion

        #region ILateUpdateQueue

        ILateUpdatable ILateUpdateQueue.head
        {
            get;
            set;
        }

        ILateUpdatable ILateUpdateQueue.current
        {
            get;
            set;
        }

        /// <summary>
        /// Runs one late pass over this object's late ring.
        /// </summary>
        public void LateUpdate()
        {
            LateUpdate((ILateUpdateQueue)this);
        }

        #endregion

        #region IFixedUpdatable

        /// <summary>
        /// This region is the same ring logic again, linked through IFixedUpdatable members and run
        /// from FixedUpdate with DoFixedUpdate.
        /// </summary>
        public static bool IsFixedUpdating(IFixedUpdatable updatable)
        {
            return updatable.prev != null;
        }

        /// <summary>
        /// Same walk as Update; an exception in DoFixedUpdate is logged and the pass continues.
        /// </summary>
        public static void FixedUpdate(IFixedUpdateQueue queue)
        {

            IFixedUpdatable updatable = queue.head;

            if (updatable != null)
            {

                do
                {
                    queue.current = updatable;
                    try
                    {
                        updatable.DoFixedUpdate();
                    }catch(Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }

                    IFixedUpdatable current = queue.current;

                    if(current == updatable)
                    {

                        IFixedUpdatable next = updatable.next;

                        if (next != updatable)
                        {

                            queue.current = next;

                            do
                            {
                                try
                                {
                                    next.DoFixedUpdate();
                                }catch(Exception e)
                                {
                                    UnityEngine.Debug.LogException(e);
                                }

                                current = queue.current;

                                if (current == next)
                                {
                                    next = next.next;
                                    queue.current = next;
                                }
                                else
                                {
                                    next = current;
                                }

                            } while (next != queue.head); //flag for loop break when the queue is empty

                        }

                        break;

                    }else if(current == null)
                    {
                        break;
                    }else
                    {
                        updatable = current;
                    }

                } while (true);

            }

        }

        public static void AddToFixedUpdateQueue(IFixedUpdatable updatable)
        {
            AddToFixedUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Appends before head, ignoring an object whose prev is already set.
        /// </summary>
        public static void AddToFixedUpdateQueue(IFixedUpdateQueue queue, IFixedUpdatable updatable)
        {

            if (updatable.prev == null)
            {

                IFixedUpdatable head = queue.head;

                if (head != null)
                {

                    IFixedUpdatable last = head.prev;

                    last.next = updatable;
                    head.prev = updatable;

                    updatable.next = head;
                    updatable.prev = last;

                }
                else
                {
                    updatable.next = updatable;
                    updatable.prev = updatable; //flag for updating check
                    queue.head = updatable;
                }

            }

        }

        public static void InsertToFixedUpdateQueue(IFixedUpdatable updatable, IFixedUpdatable beforeUpdatable)
        {
            InsertToFixedUpdateQueue(_instance, updatable, beforeUpdatable);
        }

        /// <summary>
        /// Moves or splices the object right before beforeUpdatable, with the same head and current
        /// handling as InsertToUpdateQueue.
        /// </summary>
        public static void InsertToFixedUpdateQueue(IFixedUpdateQueue queue, IFixedUpdatable updatable, IFixedUpdatable beforeUpdatable)
        {

            IFixedUpdatable head = queue.head;
            IFixedUpdatable prev = updatable.prev;
            IFixedUpdatable next;

            if (prev != null)
            {

                if (updatable == head)
                {
                    return;
                }

                next = updatable.next;

                if (next == beforeUpdatable)
                {
                    if (head == beforeUpdatable)
                    {
                        queue.head = updatable;
                    }
                    return;
                }

                if (updatable == queue.current)
                {
                    queue.current = next;
                }

                prev.next = next;
                next.prev = prev;

            }

            prev = beforeUpdatable.prev;

            prev.next = updatable;
            beforeUpdatable.prev = updatable;
            updatable.next = beforeUpdatable;
            updatable.prev = prev;

            if (head == beforeUpdatable)
            {
                queue.head = updatable;
            }

        }

        public static void RemoveFromFixedUpdateQueue(IFixedUpdatable updatable)
        {
            RemoveFromFixedUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Unlinks the object and clears its links; head and current move to the successor when
        /// they named it.
        /// </summary>
        public static void RemoveFromFixedUpdateQueue(IFixedUpdateQueue queue, IFixedUpdatable updatable)
        {

            IFixedUpdatable prev = updatable.prev;

            if (prev != null)
            {

                if (prev == updatable)
                {

		    queue.head = null;
                    queue.current = null;

                }else
                {

                    IFixedUpdatable next = updatable.next;

                    prev.next = next;
                    next.prev = prev;

                    if (queue.head == updatable)
                    {
                        queue.head = next;
                    }

                    if (queue.current == updatable)
                    {
                        queue.current = next;
                    }

                }

                updatable.next = null;
                updatable.prev = null;

            }

        }

        public static void ClearFixedUpdateQueue()
        {
            ClearFixedUpdateQueue(_instance);
        }

        /// <summary>
        /// Clears current and head, then unlinks every object of the fixed ring.
        /// </summary>
        public static void ClearFixedUpdateQueue(IFixedUpdateQueue queue)
        {

            queue.current = null;

            IFixedUpdatable head = queue.head;

            if (head != null)
            {

                queue.head = null;

                IFixedUpdatable next = head.next;

                head.prev = null;
                head.next = null;

                while (next != head)
                {
                    next.prev = null;
                    IFixedUpdatable prev = next;
                    next = next.next;
                    prev.next = null;
                }

            }

        }

        #endregion

        #region IFixedUpdateQueue

        IFixedUpdatable IFixedUpdateQueue.head
        {
            get;
            set;
        }

        IFixedUpdatable IFixedUpdateQueue.current
        {
            get;
            set;
        }

        /// <summary>
        /// Runs one fixed-step pass over this object's fixed ring.
        /// </summary>
        public void FixedUpdate()
        {
            FixedUpdate((IFixedUpdateQueue)this);
        }

        #endregion

    }

}
