// Stand-in for the host application's instrument-factory registration: the MEF export attribute (with its metadata) that the host uses to find a plug-in's IInstrumentFactory.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework.Plugins
{
    public enum ExpansionSupportType
    {
        Supported
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportInstrumentFactoryAttribute : ExportAttribute
    {
        public ExportInstrumentFactoryAttribute(
            string unlocalizedInstrumentName,
            Type nameResourceType,
            string nameResourceKey,
            string descriptionResourceKey,
            string category,
            Type imageResourceType,
            string smallImagePath,
            string nineGridImagePath,
            bool flag1,
            bool flag2,
            double relativeImportance,
            PanelPresentation defaultPanelPresentation,
            ExpansionSupportType expansionSupport,
            bool flag3,
            bool flag4)
            : base(typeof(IInstrumentFactory))
        {
            UnlocalizedInstrumentName = unlocalizedInstrumentName;
            NameResourceType = nameResourceType;
            NameResourceKey = nameResourceKey;
            DescriptionResourceKey = descriptionResourceKey;
            Category = category;
            ImageResourceType = imageResourceType;
            SmallImagePath = smallImagePath;
            NineGridImagePath = nineGridImagePath;
            Flag1 = flag1;
            Flag2 = flag2;
            RelativeImportance = relativeImportance;
            DefaultPanelPresentation = defaultPanelPresentation;
            ExpansionSupport = expansionSupport;
            Flag3 = flag3;
            Flag4 = flag4;
        }

        public string UnlocalizedInstrumentName { get; }

        public Type NameResourceType { get; }

        public string NameResourceKey { get; }

        public string DescriptionResourceKey { get; }

        public string Category { get; }

        public Type ImageResourceType { get; }

        public string SmallImagePath { get; }

        public string NineGridImagePath { get; }

        public bool Flag1 { get; }

        public bool Flag2 { get; }

        public double RelativeImportance { get; }

        public PanelPresentation DefaultPanelPresentation { get; }

        public ExpansionSupportType ExpansionSupport { get; }

        public bool Flag3 { get; }

        public bool Flag4 { get; }
    }
}
