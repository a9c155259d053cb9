/*
 * A component that, on registration, uses the entity's manager to add a new component for each
 * type in Dependencies that the entity lacks.
 */
using System;
namespace XnaEngine.Components
{
    public abstract class DependantComponent : Component
    {
        protected abstract Type[] Dependencies
        {
            get;
        }

        public void ResolveDependencies()
        {
            Type[] dependencies = this.Dependencies;

            foreach (Type dependency in dependencies)
            {
                if (!this.Entity.HasComponent(dependency))
                {
                    Component component = this.Entity.Manager.CreateComponent(dependency);

                    this.Entity.AddComponent(component);
                }
            }
        }

        /// <summary>
        /// base.Register must run first because ResolveDependencies reads this.Entity.
        /// </summary>
        public override void Register(Entity entity)
        {
            base.Register(entity);

            this.ResolveDependencies();
        }
    }
}
