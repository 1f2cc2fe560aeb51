// Stand-in for the host application's UI framework: view-model attributes (the UI side of an instrument attribute), their factories and strategies.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework
{
    public enum EnumControlType
    {
        ComboBox,
        DropDownList,
        TextBox,
        List,
        SegmentedButton
    }

    public enum BooleanControlType
    {
        CheckBox,
        YesNoComboBox,
        Button,
        Switch,
        ThreeStateButton,
        Toggle
    }

    public enum StringControlType
    {
        Label,
        SingleLine,
        LongString
    }

    [Flags]
    public enum ViewModelAttributeOptions
    {
        None = 0,
        GroupItems = 1
    }

    public interface IAttributeUpdateStrategy
    {
        void UpdateHardwareWithAction(IUpdateAction updateAction);
    }

    public interface IViewModelAttributeActionListProvider
    {
        IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists();
    }

    public interface IViewModelAttribute : INotifyPropertyChanged, IViewModelAttributeActionListProvider
    {
        IEnumerable<IViewModelAttributeActionList> CreateThrottledViewModelAttributeActionLists();
    }

    public interface IDoubleViewModelAttribute : IViewModelAttribute
    {
        double CurrentValue { get; set; }

        string FormattedValueWithUnits { get; }
    }

    public interface IBooleanViewModelAttribute : IViewModelAttribute
    {
        bool CurrentValue { get; set; }
    }

    public interface IStringViewModelAttribute : IViewModelAttribute
    {
        string CurrentValue { get; set; }
    }

    public interface IEnumViewModelAttribute : IViewModelAttribute
    {
    }

    public interface IIntegerViewModelAttribute : IViewModelAttribute
    {
    }

    public interface IViewModelAttributeStrategy
    {
        IUpdateAction CreateUpdateAction(object newValue, Action updatedTargetsCallback);
    }

    public sealed class EnumViewModelAttributeStrategy<T> : IViewModelAttributeStrategy
    {
        private readonly Func<object, Action, IUpdateAction> _createUpdateAction;

        public EnumViewModelAttributeStrategy(IEnumAttribute<T> attribute, Func<object, Action, IUpdateAction> createUpdateAction)
        {
            Attribute = attribute;
            _createUpdateAction = createUpdateAction;
        }

        public IEnumAttribute<T> Attribute { get; }

        public IUpdateAction CreateUpdateAction(object newValue, Action updatedTargetsCallback)
        {
            return _createUpdateAction(newValue, updatedTargetsCallback);
        }
    }

    public sealed class BooleanViewModelAttributeStrategy : IViewModelAttributeStrategy
    {
        private readonly Func<object, Action, IUpdateAction> _createUpdateAction;

        public BooleanViewModelAttributeStrategy(IBooleanAttribute attribute, Func<object, Action, IUpdateAction> createUpdateAction)
        {
            Attribute = attribute;
            _createUpdateAction = createUpdateAction;
        }

        public IBooleanAttribute Attribute { get; }

        public IUpdateAction CreateUpdateAction(object newValue, Action updatedTargetsCallback)
        {
            return _createUpdateAction(newValue, updatedTargetsCallback);
        }
    }

    public class ViewModelAttribute : IViewModelAttribute
    {
        public ViewModelAttribute(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, ViewModelAttributeOptions options)
        {
            Attribute = attribute;
            AttributeUpdater = attributeUpdater;
            Parent = parent;
            Label = label;
            IsReadOnly = isReadOnly;
            Options = options;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IAttribute Attribute { get; }

        public IAttributeUpdateStrategy AttributeUpdater { get; }

        public IViewModelAttribute Parent { get; }

        public string Label { get; }

        public bool IsReadOnly { get; }

        public ViewModelAttributeOptions Options { get; }

        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists()
        {
            var actionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            if (Attribute != null)
            {
                actionList.AddMany(Attribute, "CurrentValue", "CurrentValueAsString", "FormattedValueWithUnits");
            }

            return new[] { actionList };
        }

        public IEnumerable<IViewModelAttributeActionList> CreateThrottledViewModelAttributeActionLists()
        {
            return CreateViewModelAttributeActionLists();
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void UpdateValue<T>(T value, IViewModelAttributeStrategy strategy)
        {
            IUpdateAction updateAction = strategy != null
                ? strategy.CreateUpdateAction(value, null)
                : new UpdateAction(() => ((IAttribute<T>)Attribute).CurrentValue = value);
            if (AttributeUpdater != null)
            {
                AttributeUpdater.UpdateHardwareWithAction(updateAction);
            }
            else
            {
                updateAction.Action?.Invoke();
            }
        }
    }

    public class DoubleViewModelAttribute : ViewModelAttribute, IDoubleViewModelAttribute
    {
        public DoubleViewModelAttribute(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, NumericTextBoxInteractionModes interactionModes)
            : base(attribute, attributeUpdater, parent, label, isReadOnly, ViewModelAttributeOptions.None)
        {
            InteractionModes = interactionModes;
        }

        public NumericTextBoxInteractionModes InteractionModes { get; }

        public double CurrentValue
        {
            get
            {
                return ((IAttribute<double>)Attribute).CurrentValue;
            }

            set
            {
                UpdateValue(value, null);
            }
        }

        public string FormattedValueWithUnits => (Attribute as IDoubleAttribute)?.FormattedValueWithUnits ?? Attribute?.CurrentValueAsString;
    }

    public class BooleanViewModelAttribute : ViewModelAttribute, IBooleanViewModelAttribute
    {
        public BooleanViewModelAttribute(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, BooleanControlType controlType, IViewModelAttributeStrategy strategy)
            : base(attribute, attributeUpdater, parent, label, isReadOnly, ViewModelAttributeOptions.None)
        {
            ControlType = controlType;
            Strategy = strategy;
        }

        public BooleanControlType ControlType { get; }

        public IViewModelAttributeStrategy Strategy { get; }

        public bool CurrentValue
        {
            get
            {
                return ((IAttribute<bool>)Attribute).CurrentValue;
            }

            set
            {
                UpdateValue(value, Strategy);
            }
        }
    }

    public class StringViewModelAttribute : ViewModelAttribute, IStringViewModelAttribute
    {
        public StringViewModelAttribute(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, StringControlType controlType, ViewModelAttributeOptions options)
            : base(attribute, attributeUpdater, parent, label, isReadOnly, options)
        {
            ControlType = controlType;
        }

        public StringControlType ControlType { get; }

        public string CurrentValue
        {
            get
            {
                return ((IAttribute<string>)Attribute).CurrentValue;
            }

            set
            {
                UpdateValue(value, null);
            }
        }
    }

    public class EnumViewModelAttribute : ViewModelAttribute, IEnumViewModelAttribute
    {
        public EnumViewModelAttribute(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, EnumControlType controlType, IViewModelAttributeStrategy strategy, ViewModelAttributeOptions options)
            : base(attribute, attributeUpdater, parent, label, isReadOnly, options)
        {
            ControlType = controlType;
            Strategy = strategy;
        }

        public EnumControlType ControlType { get; }

        public IViewModelAttributeStrategy Strategy { get; }
    }

    public class EnumViewModelAttribute<T> : EnumViewModelAttribute
    {
        private readonly IAttribute<T> _attribute;
        private readonly IEnumAttribute<T> _enumAttribute;

        public EnumViewModelAttribute(IEnumAttribute<T> attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label)
            : this(attribute, attributeUpdater, parent, label, false, EnumControlType.ComboBox, null, ViewModelAttributeOptions.None)
        {
        }

        public EnumViewModelAttribute(IAttribute<T> attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, EnumControlType controlType, IViewModelAttributeStrategy strategy, ViewModelAttributeOptions options)
            : base(attribute, attributeUpdater, parent, label, isReadOnly, controlType, strategy, options)
        {
            _attribute = attribute;
            _enumAttribute = attribute as IEnumAttribute<T>;
        }

        public T CurrentValue
        {
            get
            {
                return _attribute.CurrentValue;
            }

            set
            {
                UpdateValue(value, Strategy);
            }
        }

        public string CurrentValueAsString
        {
            get
            {
                return _attribute.CurrentValueAsString;
            }

            set
            {
                foreach (var pair in _enumAttribute.SupportedEnumValueInformationPairs)
                {
                    if (pair.Value?.ValueAsString == value || Convert.ToString(pair.Key) == value)
                    {
                        _enumAttribute.CurrentValue = pair.Key;
                        NotifyPropertyChanged(nameof(CurrentValueAsString));
                        return;
                    }
                }
            }
        }
    }

    public class IntegerViewModelAttribute : ViewModelAttribute, IIntegerViewModelAttribute
    {
        public IntegerViewModelAttribute(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly)
            : base(attribute, attributeUpdater, parent, label, isReadOnly, ViewModelAttributeOptions.None)
        {
        }
    }

    public interface IDoubleViewModelAttributeFactory
    {
        IDoubleViewModelAttribute CreateDoubleViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, NumericTextBoxInteractionModes numericTextBoxInteractionMode = NumericTextBoxInteractionModes.Value);

        IDoubleViewModelAttribute CreateReadOnlyDoubleViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null);
    }

    public interface IBooleanViewModelAttributeFactory
    {
        IBooleanViewModelAttribute CreateBooleanViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, BooleanControlType controlType = BooleanControlType.CheckBox, IViewModelAttributeStrategy strategy = null);
    }

    public interface IEnumViewModelAttributeFactory
    {
        IEnumViewModelAttribute CreateEnumViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, EnumControlType controlType = EnumControlType.ComboBox, IViewModelAttributeStrategy strategy = null);

        IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null);
    }

    public static class ViewModelAttributeFactory
    {
        public static IDoubleViewModelAttribute CreateDouble(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, NumericTextBoxInteractionModes interactionModes)
        {
            return new DoubleViewModelAttribute(attribute, attributeUpdater, parent, label, isReadOnly, interactionModes);
        }

        public static IBooleanViewModelAttribute CreateBoolean(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, BooleanControlType controlType, IViewModelAttributeStrategy strategy)
        {
            return new BooleanViewModelAttribute(attribute, attributeUpdater, parent, label, isReadOnly, controlType, strategy);
        }

        public static IStringViewModelAttribute CreateString(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly, StringControlType controlType, ViewModelAttributeOptions options)
        {
            return new StringViewModelAttribute(attribute, attributeUpdater, parent, label, isReadOnly, controlType, options);
        }

        public static IIntegerViewModelAttribute CreateInteger(IAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, bool isReadOnly)
        {
            return new IntegerViewModelAttribute(attribute, attributeUpdater, parent, label, isReadOnly);
        }
    }

    public static class ViewModelAttributeExtensions
    {
        public static IDoubleViewModelAttribute CreateDoubleViewModelAttribute(this IDoubleAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, NumericTextBoxInteractionModes numericTextBoxInteractionMode = NumericTextBoxInteractionModes.Value)
        {
            return ViewModelAttributeFactory.CreateDouble(attribute, attributeUpdater, parent, label, false, numericTextBoxInteractionMode);
        }

        public static IDoubleViewModelAttribute CreateReadOnlyDoubleViewModelAttribute(this IDoubleAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null)
        {
            return ViewModelAttributeFactory.CreateDouble(attribute, attributeUpdater, parent, label, true, NumericTextBoxInteractionModes.None);
        }

        public static IBooleanViewModelAttribute CreateBooleanViewModelAttribute(this IBooleanAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, BooleanControlType controlType = BooleanControlType.CheckBox, IViewModelAttributeStrategy strategy = null)
        {
            return ViewModelAttributeFactory.CreateBoolean(attribute, attributeUpdater, parent, label, false, controlType, strategy);
        }

        public static IEnumViewModelAttribute CreateEnumViewModelAttribute(this IBooleanAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, EnumControlType controlType = EnumControlType.ComboBox, IViewModelAttributeStrategy strategy = null)
        {
            return new EnumViewModelAttribute<bool>(attribute, attributeUpdater, parent, label, false, controlType, strategy, ViewModelAttributeOptions.None);
        }

        public static IBooleanViewModelAttribute CreateReadOnlyBooleanViewModelAttribute(this IBooleanAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null)
        {
            return ViewModelAttributeFactory.CreateBoolean(attribute, attributeUpdater, parent, label, true, BooleanControlType.CheckBox, null);
        }

        public static IEnumViewModelAttribute CreateEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, EnumControlType controlType = EnumControlType.ComboBox, IViewModelAttributeStrategy strategy = null)
        {
            return new EnumViewModelAttribute<T>(attribute, attributeUpdater, parent, label, false, controlType, strategy, ViewModelAttributeOptions.None);
        }

        public static IEnumViewModelAttribute CreateEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, EnumControlType controlType, ViewModelAttributeOptions options)
        {
            return new EnumViewModelAttribute<T>(attribute, attributeUpdater, parent, label, false, controlType, null, options);
        }

        public static IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute<T>(this IEnumAttribute<T> attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, ViewModelAttributeOptions options = ViewModelAttributeOptions.None)
        {
            return new EnumViewModelAttribute<T>(attribute, attributeUpdater, parent, label, true, EnumControlType.ComboBox, null, options);
        }

        public static IStringViewModelAttribute CreateReadOnlyStringViewModelAttribute(this IStringAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null, StringControlType controlType = StringControlType.Label, ViewModelAttributeOptions options = ViewModelAttributeOptions.None)
        {
            return ViewModelAttributeFactory.CreateString(attribute, attributeUpdater, parent, label, true, controlType, options);
        }

        public static IIntegerViewModelAttribute CreateIntegerViewModelAttribute(this IIntegerAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null)
        {
            return ViewModelAttributeFactory.CreateInteger(attribute, attributeUpdater, parent, label, false);
        }

        public static IIntegerViewModelAttribute CreateReadOnlyIntegerViewModelAttribute(this IIntegerAttribute attribute, IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent = null, string label = null)
        {
            return ViewModelAttributeFactory.CreateInteger(attribute, attributeUpdater, parent, label, true);
        }
    }
}
