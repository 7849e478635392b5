// Stand-in for Unity's Entities: worlds with their systems, and an entity manager that holds
// entities by their component types and answers queries on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Entities
{
    /// <summary>
    /// Only an Index here, never reused; Unity's Entity also has a Version and reuses the indexes
    /// of destroyed entities.
    /// </summary>
    public struct Entity
    {
        public int Index;
    }

    public struct ComponentType
    {
        public Type Type;

        public static ComponentType ReadOnly<T>() => new() { Type = typeof(T) };

        public static implicit operator ComponentType(Type type) => new() { Type = type };
    }

    public class EntityManager
    {
        readonly Dictionary<int, ComponentType[]> _entities = new();
        int _next;

        public Entity CreateEntity(params ComponentType[] types)
        {
            _entities[++_next] = types;
            return new Entity { Index = _next };
        }

        public void DestroyEntity(Entity entity) => _entities.Remove(entity.Index);

        public EntityQuery CreateEntityQuery(params ComponentType[] types) => new(this, types);

        internal bool Holds(ComponentType[] types)
            => _entities.Values.Any(has => types.All(t => has.Any(h => h.Type == t.Type)));
    }

    public class EntityQuery
    {
        readonly EntityManager _manager;
        readonly ComponentType[] _types;

        internal EntityQuery(EntityManager manager, ComponentType[] types)
        {
            _manager = manager;
            _types = types;
        }

        public bool IsEmpty => !_manager.Holds(_types);
    }

    public abstract class SystemBase
    {
        public EntityManager EntityManager { get; internal set; }
    }

    public class World
    {
        public static readonly List<World> s_AllWorlds = new();

        readonly List<SystemBase> _systems = new();

        public World(string name)
        {
            Name = name;
            s_AllWorlds.Add(this);
        }

        public string Name { get; }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it turns false once the world is disposed.
        /// </summary>
        public bool IsCreated { get; } = true;
        public EntityManager EntityManager { get; } = new();

        public T CreateSystemManaged<T>() where T : SystemBase, new()
        {
            var system = new T { EntityManager = EntityManager };
            _systems.Add(system);
            return system;
        }

        public T GetExistingSystemManaged<T>() where T : SystemBase => _systems.OfType<T>().FirstOrDefault();
    }
}
