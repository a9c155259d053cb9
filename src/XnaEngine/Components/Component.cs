/*
 * Base for parts attached to one Entity: Register stores the owner, Unregister clears it, IsValid
 * reports whether one is set, and Receive ignores messages by default.
 */
namespace XnaEngine.Components
{
    public abstract class Component
    {
        protected Entity Entity;

        public virtual void Register(Entity entity)
        {
            this.Entity = entity;
        }

        public virtual void Unregister(Entity entity)
        {
            this.Entity = null;
        }

        public virtual void Receive(string message, object data)
        {
        }

        public bool IsValid()
        {
            return this.Entity != null;
        }
    }
}
