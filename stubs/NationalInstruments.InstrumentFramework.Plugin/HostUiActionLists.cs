// Stand-in for the host application's UI framework: attribute action lists, which run a view model's actions when instrument attributes change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NationalInstruments
{
    public static class PropertyName
    {
        public static string Of<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public interface IAttributeActionList
    {
        void Invoke(IEnumerable<IAttribute> changedAttributes);
    }

    public interface IViewModelAttributeActionList : IAttributeActionList
    {
        void Add(IAttribute attribute, Action action);

        IViewModelAttributeActionList Add<T>(IAttribute attribute, Expression<Func<T>> property);

        IViewModelAttributeActionList Add<T>(IDoubleViewModelAttribute viewModelAttribute, Expression<Func<T>> property);

        void Add(IViewModelAttribute viewModelAttribute, Action action);

        void AddMany(IAttribute attribute, params string[] propertyNames);
    }

    public interface IModelAttributeActionList : IAttributeActionList
    {
        void Add(IAttribute attribute, Action action);
    }

    public interface IViewModelAttributeActionAggregator
    {
        void AddAttributeActionList(IAttributeActionList attributeActionList);

        void RemoveAttributeActionList(IAttributeActionList attributeActionList);
    }

    public static class AttributeActionListFactory
    {
        public static IViewModelAttributeActionList CreateViewModelAttributeActionList()
        {
            return new AttributeActionList(propertyName => { });
        }

        public static IViewModelAttributeActionList CreateViewModelAttributeActionList(Action<string> notifyPropertyChanged)
        {
            return new AttributeActionList(notifyPropertyChanged);
        }

        public static IModelAttributeActionList CreateModelAttributeActionList(Action<string> notifyPropertyChanged)
        {
            return new AttributeActionList(notifyPropertyChanged);
        }
    }

    internal sealed class AttributeActionList : IViewModelAttributeActionList, IModelAttributeActionList
    {
        private readonly Action<string> _notifyPropertyChanged;
        private readonly List<KeyValuePair<IAttribute, Action>> _actions = new List<KeyValuePair<IAttribute, Action>>();

        public AttributeActionList(Action<string> notifyPropertyChanged)
        {
            _notifyPropertyChanged = notifyPropertyChanged;
        }

        public void Add(IAttribute attribute, Action action)
        {
            _actions.Add(new KeyValuePair<IAttribute, Action>(attribute, action));
        }

        public IViewModelAttributeActionList Add<T>(IAttribute attribute, Expression<Func<T>> property)
        {
            AddMany(attribute, PropertyName.Of(property));
            return this;
        }

        public IViewModelAttributeActionList Add<T>(IDoubleViewModelAttribute viewModelAttribute, Expression<Func<T>> property)
        {
            if (viewModelAttribute is ViewModelAttribute plainViewModelAttribute && plainViewModelAttribute.Attribute != null)
            {
                Add(plainViewModelAttribute.Attribute, property);
            }

            return this;
        }

        public void Add(IViewModelAttribute viewModelAttribute, Action action)
        {
            if (viewModelAttribute is ViewModelAttribute plainViewModelAttribute && plainViewModelAttribute.Attribute != null)
            {
                Add(plainViewModelAttribute.Attribute, action);
            }
        }

        public void AddMany(IAttribute attribute, params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                Add(attribute, () => _notifyPropertyChanged(propertyName));
            }
        }

        public void Invoke(IEnumerable<IAttribute> changedAttributes)
        {
            var changed = new HashSet<IAttribute>(changedAttributes);
            foreach (var pair in _actions.ToList())
            {
                if (changed.Contains(pair.Key))
                {
                    pair.Value();
                }
            }
        }
    }
}
