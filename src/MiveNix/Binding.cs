using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace MiveNix
{
    /// <summary>
    /// Represents a unidirectional or bidirectional link between two bindable objects.
    /// </summary>
    public class Binding
    {
        #region Constructors

        /// <summary>
        /// Constructs an unidirectional binding between two objects.
        /// </summary>
        /// <param name="target">
        /// The target of the binding. Values will be applied from source to the
        /// property of the target with the target property name.
        /// </param>
        /// <param name="targetProperty">
        /// The name of the property on the target object that property values
        /// will be applied to.
        /// </param>
        /// <param name="source">
        /// The source of the binding. You can get values from the source, and
        /// if the source implements INotifyPropertyChanged you can update the
        /// target.
        /// </param>
        /// <param name="sourceProperty">
        /// The name of the property to get values from on the source.
        /// </param>
        internal Binding(object target, String targetProperty, object source, String sourceProperty)
            : this(target, targetProperty, source, sourceProperty, null, null)
        {
        }

        /// <summary>
        /// Both objects are held only through weak references, so the binding never keeps them
        /// alive. Property names that do not exist leave the PropertyInfo null, and the first sync
        /// then throws.
        /// </summary>
        internal Binding(object target, String targetProperty, object source, String sourceProperty, Func<object,object> sourceToTargetConvert, Func<object,object> targetToSourceConverter)
        {
            if (source == null) throw new Exception();
            if (target == null) throw new Exception();

            _sourceToTargetConverter = sourceToTargetConvert;
            _targetToSourceConverter = targetToSourceConverter;
            _sourceWeak = new WeakReference(source);
            _sourceProperty = source.GetType().GetProperty( sourceProperty );

            _targetWeak = new WeakReference(target);
            _targetProperty = target.GetType().GetProperty( targetProperty );
            
            // Change events from source push to target; a source without INotifyPropertyChanged
            // only syncs when asked to.
            INotifyPropertyChanged notifySource = source as INotifyPropertyChanged;
            if ( notifySource != null )
            {
                notifySource.PropertyChanged += SourcePropertyChanged;
            }

            INotifyPropertyChanged notifyTarget = target as INotifyPropertyChanged;
            if ( notifyTarget != null )
            {
                notifyTarget.PropertyChanged += TargetPropertyChanged;
            }

            // Sync initial values
            SyncTargetFromSource();

        }

        #endregion

        #region Methods

        private void SourcePropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // _isSyncing stops the echo: setting the target raises its change event, which would
            // otherwise write back into the source.
            if ( _isSyncing == false && e.PropertyName == _sourceProperty.Name )
            {
                SyncTargetFromSource();
            }
        }

        private void TargetPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( _isSyncing == false && e.PropertyName == _targetProperty.Name )
            {
                SyncSourceFromTarget();
            }
        }

        public void SyncTargetFromSource()
        {
            // _isSyncing is reset in a finally block, so a getter, converter or setter that
            // throws does not leave later change events ignored.
            _isSyncing = true;
            try
            {
                object source = Source;
                object target = Target;
                
                if ( target != null && source != null )
                {
                    object sourceValue = _sourceProperty.GetValue( source, null );

            // A supplied converter replaces the default Convert.ChangeType entirely, so it must
            // return the target property's type itself.
            if ( _sourceToTargetConverter != null )
            {
                sourceValue = _sourceToTargetConverter( sourceValue );
            }
            else
            {
                sourceValue = ConvertValue( sourceValue, _targetProperty.PropertyType );
            }

                    _targetProperty.SetValue( target, sourceValue, null );
                }
            }
            finally
            {
                _isSyncing = false;
            }
        }

        public void SyncSourceFromTarget()
        {
            _isSyncing = true;
            try
            {
                object source = Source;
                object target = Target;

                if ( target != null && source != null )
                {
                    object targetValue = _targetProperty.GetValue( target, null );

            if ( _targetToSourceConverter != null )
            {
                targetValue = _targetToSourceConverter( targetValue );
            }
            else
            {
                targetValue = ConvertValue( targetValue, _sourceProperty.PropertyType );
            }

                    _sourceProperty.SetValue( source, targetValue, null );
                }
            }
            finally
            {
                _isSyncing = false;
            }
        }


        /// <summary>
        /// Uses Convert.ChangeType with no format provider, so the value must be IConvertible or
        /// already of outputType.
        /// </summary>
        private object ConvertValue( object inputValue, Type outputType )
        {
            return Convert.ChangeType( inputValue, outputType, null );
        }

        #endregion

        #region Properties
        
        public object Source
        {
            get
            {
                return _sourceWeak.Target;
            }
        }

        public object Target
        {
            get
            {
                return _targetWeak.Target;
            }
        }
        #endregion

        /// <summary>
        /// Unhooks only from objects still alive; a collected object cannot raise events anyway.
        /// </summary>
        internal void Detatch()
        {
            INotifyPropertyChanged notifySource = Source as INotifyPropertyChanged;
            if ( notifySource != null )
            {
                notifySource.PropertyChanged -= SourcePropertyChanged;
            }

            INotifyPropertyChanged notifyTarget = Target as INotifyPropertyChanged;
            if ( notifyTarget != null )
            {
                notifyTarget.PropertyChanged -= TargetPropertyChanged;
            }
        }

        #region Private Members

        private Func<object,object> _sourceToTargetConverter;
        private Func<object, object> _targetToSourceConverter;
        private WeakReference _sourceWeak;
        private PropertyInfo _sourceProperty;
        private WeakReference _targetWeak;
        private PropertyInfo _targetProperty;
        private bool _isSyncing;
        #endregion

    }

    /// <summary>
    /// Creates and manages bindings that occur across Views.  Unless otherwise
    /// instructed it will try to create bindings that serve both the target and
    /// source.
    /// </summary>
    /// <remarks>
    /// This is a NOT a Singleton, although I hope that there is just one for 
    /// each application, some WP7 libraries could be using Zoom.  It could
    /// also make for an interesting WPF using WP7 using Zoom app.
    /// 
    /// In the future it could provide services like Databinding.
    /// </remarks>
    public class BindingManager
    {
        /// <summary>
        /// At most 50 bindings are checked per Update, so with 120 bindings a full sweep takes
        /// three frames.
        /// </summary>
        const int MaxBindingsPerUpdate = 50;

        private List<Binding> _bindings = new List<Binding>();
        private int nextUpdateIndex;

        /// <summary>
        /// Create a two way binding between the target and source.
        /// </summary>
        /// <returns>The binding.</returns>
        public Binding CreateBinding(object target, String targetProperty, object source, String sourceProperty)
        {
            return CreateBinding(target, targetProperty, source, sourceProperty, null, null);
        }

        /// <summary>
        /// Create a two way binding between the target and source.
        /// </summary>
        /// <returns>The binding.</returns>
        public Binding CreateBinding(object target, String targetProperty, object source, String sourceProperty, Func<object,object> sourceToTargetConvert, Func<object, object> targetToSourceConverter)
        {
            Binding b = new Binding(target, targetProperty, source, sourceProperty, sourceToTargetConvert, targetToSourceConverter);

            _bindings.Add( b );
            return b;
        }

        /// <summary>
        /// Removes the binding from the registry.
        /// </summary>
        /// <param name="binding">The binding to remove.</param>
        public void RemoveBinding( Binding binding )
        {
            if ( _bindings.Remove( binding ) )
            {
                binding.Detatch();
            }
        }

        public void Update()
        {
            // Counts down checks, not survivors, so removals still use up the budget for this
            // frame.
            int n = Math.Min( MaxBindingsPerUpdate, _bindings.Count );

            while ( n-- > 0 )
            {
                // Wraps the cursor so scanning continues round the list across frames; the index
                // is kept past RemoveAt because the next item slides into it.
                nextUpdateIndex %= _bindings.Count;

                Binding b = _bindings[nextUpdateIndex];

                // A binding whose source or target has been collected is detached and dropped.
                if ( b.Source == null || b.Target == null )
                {
                    b.Detatch();
                    _bindings.RemoveAt( nextUpdateIndex );
                }
                else
                {
                    nextUpdateIndex++;   //we should move on to the next binding now
                }
            }
        }
    }
}
