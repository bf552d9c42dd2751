/*
 * Snapshot of six optional flags of a library manager item. Each flag belongs to one of five
 * versioned attribute interfaces. CreateFromItem reads the flags, treating an interface the item
 * lacks as false. WriteToItem copies them back only through interfaces the item implements. Value
 * equality lets two snapshots be compared to see whether anything changed.
 */
namespace PELTELOR.ElreVia.LibManObject
{
    internal class ExtendedLibManItemAttributes
    {
        public bool Optional { get; set; }

        public bool QualifiedOnly { get; set; }

        public bool LinkAllContent { get; set; }

        public bool SystemLibrary { get; set; }

        public bool HideWhenReferencedAsDependency { get; set; }

        public bool PublishSymbolsInContainer { get; set; }


        /// <summary>
        /// Example: an item implementing only the first two interfaces gives Optional,
        /// QualifiedOnly and LinkAllContent as false, whatever they would mean for that item.
        /// </summary>
        public static ExtendedLibManItemAttributes CreateFromItem(ILibManItem lmi)
        {
            var i1 = lmi as IExtendedLibManItemAttributes;
            var i2 = lmi as IExtendedLibManItemAttributes2;
            var i3 = lmi as IExtendedLibManItemAttributes3;
            var i4 = lmi as IExtendedLibManItemAttributes4;
            var i5 = lmi as IExtendedLibManItemAttributes5;
            return new ExtendedLibManItemAttributes
            {
                Optional = i5 != null && i5.Optional,
                QualifiedOnly = i4 != null && i4.QualifiedOnly,
                LinkAllContent = i3 != null && i3.LinkAllContent,
                SystemLibrary = i2 != null && i2.SystemLibrary,
                HideWhenReferencedAsDependency = i1 != null && i1.HideWhenReferencedAsDependency,     
                PublishSymbolsInContainer = i1 != null && i1.PublishSymbolsInContainer               
            };
        }

        /// <summary>
        /// Flags whose interface the item does not implement are dropped without notice, so a
        /// read-modify-write on such an item cannot set them.
        /// </summary>
        public void WriteToItem(ILibManItem lmi)
        {
            var i1 = lmi as IExtendedLibManItemAttributes;
            var i2 = lmi as IExtendedLibManItemAttributes2;
            var i3 = lmi as IExtendedLibManItemAttributes3;
            var i4 = lmi as IExtendedLibManItemAttributes4;
            var i5 = lmi as IExtendedLibManItemAttributes5;
            if (i1 != null)
            {
                i1.HideWhenReferencedAsDependency = HideWhenReferencedAsDependency;
                i1.PublishSymbolsInContainer = PublishSymbolsInContainer;
            }
            if (i2 != null)
            {
                i2.SystemLibrary = SystemLibrary;
            }
            if (i3 != null)
            {
                i3.LinkAllContent = LinkAllContent;
            }
            if (i4 != null)
            {
                i4.QualifiedOnly = QualifiedOnly;
            }
            if (i5 != null)
            {
                i5.Optional = Optional;
            }
        }

        /// <summary>
        /// Equal only when the other object is of this class and all six flags match.
        /// </summary>
        public override bool Equals(object obj)
        {
            ExtendedLibManItemAttributes other = obj as ExtendedLibManItemAttributes;
            return other != null && other.HideWhenReferencedAsDependency == this.HideWhenReferencedAsDependency &&
                other.LinkAllContent == this.LinkAllContent &&
                other.Optional == this.Optional &&
                other.PublishSymbolsInContainer == this.PublishSymbolsInContainer &&
                other.QualifiedOnly == this.QualifiedOnly &&
                other.SystemLibrary == this.SystemLibrary;
        }

        /// <summary>
        /// Starts from the type's hash and XORs a fixed constant for each set flag, so snapshots
        /// with identical flags always hash alike, as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            int value = GetType().GetHashCode();

            if (HideWhenReferencedAsDependency) value ^= 1204813993;
            if (LinkAllContent) value ^= -1881721371;
            if (Optional) value ^= -1412376807;
            if (PublishSymbolsInContainer) value ^= -818850166;
            if (QualifiedOnly) value ^= 552618075;
            if (SystemLibrary) value ^= 1515808630;

            return value;
        }
    }
}
