using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Runtime.Serialization;

namespace CallBizDTO
{
    /// <summary>
    /// An entity that carries its own change state, so that a WCF client can send it back with
    /// what it did to it.
    /// </summary>
    public interface IObjectWithChangeTracker
    {
        ObjectChangeTracker ChangeTracker { get; }
    }

    [Flags]
    [DataContract]
    public enum ObjectState
    {
        [EnumMember] Unchanged = 0x1,
        [EnumMember] Added = 0x2,
        [EnumMember] Modified = 0x4,
        [EnumMember] Deleted = 0x8
    }

    /// <summary>
    /// A new entity starts Added. With tracking on, a change to an Unchanged entity makes it Modified.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ObjectChangeTracker
    {
        private ObjectState _objectState = ObjectState.Added;

        [DataMember]
        public ObjectState State
        {
            get { return _objectState; }
            set { _objectState = value; }
        }

        /// <summary>
        /// Not sent over the wire: an entity is tracked again only once it is deserialized, so the
        /// values set while it is read do not mark it Modified.
        /// </summary>
        public bool ChangeTrackingEnabled { get; set; }

        /// <summary>
        /// The foreign key values of the entity as it was loaded, by property name.
        /// </summary>
        [DataMember]
        public Dictionary<string, object> ExtendedProperties
        {
            get { return _extendedProperties ?? (_extendedProperties = new Dictionary<string, object>()); }
            set { _extendedProperties = value; }
        }
        private Dictionary<string, object> _extendedProperties;

        internal void RecordChange()
        {
            if (ChangeTrackingEnabled && _objectState == ObjectState.Unchanged)
            {
                _objectState = ObjectState.Modified;
            }
        }
    }

    /// <summary>
    /// A navigation collection; an item that is already in it is not added again (the context's
    /// relationship fix-up may have added it before the code does). An item added is handed to
    /// Fixup, which sets its reference to the collection's owner.
    /// </summary>
    public class TrackableCollection<T> : ObservableCollection<T>
    {
        internal Action<T> Fixup;

        protected override void InsertItem(int index, T item)
        {
            if (!this.Contains(item))
            {
                base.InsertItem(index, item);
                if (Fixup != null)
                {
                    Fixup(item);
                }
            }
        }
    }

    public static class ObjectWithChangeTrackerExtensions
    {
        public static T MarkAsDeleted<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return trackingItem.MarkAs(ObjectState.Deleted);
        }

        public static T MarkAsModified<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return trackingItem.MarkAs(ObjectState.Modified);
        }

        public static T MarkAsUnchanged<T>(this T trackingItem) where T : IObjectWithChangeTracker
        {
            return trackingItem.MarkAs(ObjectState.Unchanged);
        }

        private static T MarkAs<T>(this T trackingItem, ObjectState state) where T : IObjectWithChangeTracker
        {
            if (trackingItem == null)
            {
                throw new ArgumentNullException("trackingItem");
            }
            trackingItem.ChangeTracker.ChangeTrackingEnabled = true;
            trackingItem.ChangeTracker.State = state;
            return trackingItem;
        }

        public static void StartTracking(this IObjectWithChangeTracker trackingItem)
        {
            trackingItem.ChangeTracker.ChangeTrackingEnabled = true;
        }

        public static void StopTracking(this IObjectWithChangeTracker trackingItem)
        {
            trackingItem.ChangeTracker.ChangeTrackingEnabled = false;
        }

        internal static void SetValue<T>(this IObjectWithChangeTracker trackingItem, ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                trackingItem.ChangeTracker.RecordChange();
            }
        }
    }

    public static class SelfTrackingEntitiesContextExtensions
    {
        /// <summary>
        /// Attaches the graph reachable from the entity and gives each entity the state its
        /// ChangeTracker carries: Added is inserted, Modified updated, Deleted deleted and
        /// Unchanged attached.
        /// </summary>
        public static void ApplyChanges<TEntity>(this ObjectSet<TEntity> objectSet, TEntity entity) where TEntity : class, IObjectWithChangeTracker
        {
            if (objectSet == null)
            {
                throw new ArgumentNullException("objectSet");
            }
            ObjectContext context = objectSet.Context;
            List<IObjectWithChangeTracker> graph = new List<IObjectWithChangeTracker>();
            CollectGraph(entity, graph);
            ObjectStateEntry entry;
            if (!context.ObjectStateManager.TryGetObjectStateEntry(entity, out entry))
            {
                objectSet.AddObject(entity);
            }
            // Entities reached only through this graph were added with it; each then takes its own state.
            foreach (IObjectWithChangeTracker item in graph)
            {
                ObjectState state = item.ChangeTracker.State;
                if (!context.ObjectStateManager.TryGetObjectStateEntry(item, out entry) || state == ObjectState.Added)
                {
                    continue;
                }
                if (entry.State == System.Data.Entity.EntityState.Added)
                {
                    entry.ChangeState(System.Data.Entity.EntityState.Unchanged);
                }
                if (state == ObjectState.Modified)
                {
                    entry.ChangeState(System.Data.Entity.EntityState.Modified);
                }
                else if (state == ObjectState.Deleted)
                {
                    context.DeleteObject(item);
                }
            }
        }

        private static void CollectGraph(IObjectWithChangeTracker item, List<IObjectWithChangeTracker> graph)
        {
            if (item == null || graph.Contains(item))
            {
                return;
            }
            graph.Add(item);
            foreach (var property in item.GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (typeof(IObjectWithChangeTracker).IsAssignableFrom(property.PropertyType))
                {
                    CollectGraph((IObjectWithChangeTracker)property.GetValue(item, null), graph);
                }
                else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(TrackableCollection<>))
                {
                    foreach (IObjectWithChangeTracker related in ((IEnumerable)property.GetValue(item, null)).Cast<IObjectWithChangeTracker>().ToList())
                    {
                        CollectGraph(related, graph);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the foreign key values of a loaded entity in its ChangeTracker.
        /// </summary>
        public static void StoreReferenceKeyValues(this ObjectContext context, IObjectWithChangeTracker entity)
        {
            ObjectStateEntry entry;
            if (!context.ObjectStateManager.TryGetObjectStateEntry(entity, out entry))
            {
                return;
            }
            foreach (var relationship in entry.RelationshipManager.GetAllRelatedEnds().OfType<System.Data.Entity.Core.Objects.DataClasses.EntityReference>())
            {
                if (relationship.EntityKey != null)
                {
                    foreach (var key in relationship.EntityKey.EntityKeyValues)
                    {
                        entity.ChangeTracker.ExtendedProperties[relationship.RelationshipName + "." + key.Key] = key.Value;
                    }
                }
            }
        }
    }
}
