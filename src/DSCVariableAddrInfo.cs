using System;
using System.Linq;
using torneTec.Common.DataTypes;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// This class is used for handling information about the address, data type and data value.
    /// </summary>
    public class DSCVariableAddrInfo : IVariableAddrInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="platformName">torneTec platform</param>
        public DSCVariableAddrInfo(string platformName)
        {
            // The board name starts out equal to the platform name. A new object has type
            // bsDouble, all three values zero and Valid false.
            m_platformName = platformName;
            m_boardName = platformName;
            m_u32Address = 0;
            m_u16DereferenceDepth = 0;
            m_u32Offset0 = 0;
            m_u32Offset1 = 0;
            m_u32Offset2 = 0;
            m_dValue = 0.0;
            m_u64Value = 0;
            m_s64Value = 0;

            // default variable type is DOUBLE VALUE
            m_eType = BaseType.bsDouble;
            m_bValid = false;
        }

        /// <summary>
        /// Compares type and value of two variables.
        /// </summary>
        /// <param name="source">Second variable</param>
        /// <param name="eps">
        /// Pass negative epsilon here to get symmetric comparison difference.
        /// Otherwise positive epsilon maybe used for comparing floating point number with difference only in precision few bits.
        /// </param>
        /// <returns>True if equal.</returns>
        virtual public bool equalTypeAndValue(IVariableAddrInfo source, double eps)
        {
            // Types are compared by family only: unsigned, signed or floating point, with pointer
            // types in the same family as their base types. Mixed families return false, so
            // bsUInt8 and bsInt8 never match, while bsUInt8 and bsPtrUInt64 match when ValueU64 is
            // equal. Each family reads only its own value field.
            bool bEqual = false;

            if (isSupportedUnsignedIntType(getType()) && isSupportedUnsignedIntType(source.getType()))
            {
                bEqual = (m_u64Value == source.ValueU64) ? true : false;
            }
            else if (isSupportedSignedIntType(getType()) && isSupportedSignedIntType(source.getType()))
            {
                bEqual = (m_s64Value == source.ValueS64) ? true : false;
            }
            else if (isSupportedFloatType(getType()) && isSupportedFloatType(source.getType()))
            {
                // Both branches accept the same window, |difference| <= |eps|. Example: with eps
                // 0.01 or -0.01, 1.005 and 1.0 are equal, but 1.02 and 1.0 are not. With eps 0
                // only exact equality passes, and a NaN value never does.
                if (eps < 0)
                {
                    bEqual = ((m_dValue - source.ValueDbl) <= (-eps)) ? true : false;
                    // The conditional applies to the whole && expression, so a false result from
                    // the previous line is kept.
                    bEqual = bEqual && ((m_dValue - source.ValueDbl) >= (eps)) ? true : false;
                }
                else
                {
                    bEqual = ((m_dValue - source.ValueDbl) <= (eps)) ? true : false;
                    bEqual = bEqual && ((m_dValue - source.ValueDbl) >= (-eps)) ? true : false;
                }
            }

            return bEqual;
        }

        /// <summary>
        /// Sets the input variable supported type.
        /// </summary>
        /// <param name="aDSType">Input data type.</param>
        virtual public bool setType(BaseType aDSType)
        {
            // An unsupported type returns false and keeps the current type.
            if (isSupportedType(aDSType))
            {
                m_eType = aDSType;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the pointer type that belongs to a supported base type.
        /// </summary>
        /// <param name="aDSType">Input base type.</param>
        virtual public bool setPtrTypeFromBaseType(BaseType aDSType)
        {
            // Only base types are accepted. Passing a pointer type returns false and leaves the
            // type as it was.
            if (isSupportedBaseType(aDSType))
            {
                m_eType = baseToPtr(aDSType);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Getter of the type of DSVariable.
        /// </summary>
        virtual public BaseType getType()
        {
            return m_eType;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedSignedIntBaseType(BaseType aDSType)
        {
            bool bIsSupported = false;

            if ((BaseType.bsInt8 == aDSType) ||
                (BaseType.bsInt16 == aDSType) ||
                (BaseType.bsInt32 == aDSType) ||
                (BaseType.bsInt64 == aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedUnsignedIntBaseType(BaseType aDSType)
        {
            bool bIsSupported = false;

            if ((BaseType.bsUInt8 == aDSType) ||
                (BaseType.bsUInt16 == aDSType) ||
                (BaseType.bsUInt32 == aDSType) ||
                (BaseType.bsUInt64 == aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedFloatBaseType(BaseType aDSType)
        {
            bool bIsSupported = false;

            if ((BaseType.bsSingle == aDSType) ||
                (BaseType.bsDouble == aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedBaseType(BaseType aDSType)
        {
            bool bIsSupported = false;

            if (isSupportedSignedIntBaseType(aDSType) ||
                isSupportedUnsignedIntBaseType(aDSType) ||
                isSupportedFloatBaseType(aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedSignedIntType(BaseType aDSType)
        {
            bool bIsSupported = false;

            // The pointer variants count as signed, so equalTypeAndValue compares them through
            // ValueS64.
            if (isSupportedSignedIntBaseType(aDSType) ||
                (BaseType.bsPtrInt8 == aDSType) ||
                (BaseType.bsPtrInt16 == aDSType) ||
                (BaseType.bsPtrInt32 == aDSType) ||
                (BaseType.bsPtrInt64 == aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedUnsignedIntType(BaseType aDSType)
        {
            bool bIsSupported = false;

            // The pointer variants count as unsigned, so equalTypeAndValue compares them through
            // ValueU64.
            if (isSupportedUnsignedIntBaseType(aDSType) ||
                (BaseType.bsPtrUInt8 == aDSType) ||
                (BaseType.bsPtrUInt16 == aDSType) ||
                (BaseType.bsPtrUInt32 == aDSType) ||
                (BaseType.bsPtrUInt64 == aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedFloatType(BaseType aDSType)
        {
            bool bIsSupported = false;

            if (isSupportedFloatBaseType(aDSType) ||
                (BaseType.bsPtrSingle == aDSType) ||
                (BaseType.bsPtrDouble == aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Check if input data type is supported.
        /// </summary>
        virtual public bool isSupportedType(BaseType aDSType)
        {
            bool bIsSupported = false;

            if (isSupportedSignedIntType(aDSType) ||
                isSupportedUnsignedIntType(aDSType) ||
                isSupportedFloatType(aDSType))
            {
                bIsSupported = true;
            }

            return bIsSupported;
        }

        /// <summary>
        /// Copy contents from another object
        /// </summary>
        /// <param name="source">Source object</param>
        virtual public void copyFrom(IVariableAddrInfo source)
        {
            // The type is copied directly rather than through setType. All three value fields are
            // taken over, whichever one the type uses.
            m_platformName = source.PlatformName;
            m_boardName = source.BoardName;
            m_u32Address = source.AddressU32;
            m_u16DereferenceDepth = source.DereferenceDepthU16;
            m_u32Offset0 = source.Offset0U32;
            m_u32Offset1 = source.Offset1U32;
            m_u32Offset2 = source.Offset2U32;
            m_dValue = source.ValueDbl;
            m_u64Value = source.ValueU64;
            m_s64Value = source.ValueS64;

            m_eType = source.getType();
            m_bValid = source.Valid;
        }

        /// <summary>
        /// Attribute for platformname like "scalexio-920537".
        /// </summary>
        virtual public string PlatformName
        {
            get { return m_platformName; }
            set { m_platformName = value; }
        }

        /// <summary>
        /// Attribute for boardname like "PHS-Bus".
        /// </summary>
        virtual public string BoardName
        {
            get { return m_boardName; }
            set { m_boardName = value; }
        }

        #region IVariableAddrInfo Members

        /// <summary>
        /// Attribute for address if DSVariableData object is used as address info
        /// </summary>
        virtual public UInt32 AddressU32
        {
            get { return m_u32Address; }
            set { m_u32Address = value; }
        }

        /// <summary>
        /// Attribute for DereferenceDepth
        /// </summary>
        virtual public UInt16 DereferenceDepthU16
        {
            get { return m_u16DereferenceDepth; }
            set { m_u16DereferenceDepth = value; }
        }

        /// <summary>
        /// Attribute for byte offset to the data
        /// </summary>
        virtual public UInt32 Offset0U32
        {
            get { return m_u32Offset0; }
            set { m_u32Offset0 = value; }
        }

        /// <summary>
        /// Attribute for byte offset to the data
        /// </summary>
        virtual public UInt32 Offset1U32
        {
            get { return m_u32Offset1; }
            set { m_u32Offset1 = value; }
        }

        /// <summary>
        /// Attribute for byte offset to the data
        /// </summary>
        virtual public UInt32 Offset2U32
        {
            get { return m_u32Offset2; }
            set { m_u32Offset2 = value; }
        }

        /// <summary>
        /// Attribute for the applications value
        /// </summary>
        virtual public double ValueDbl
        {
            get { return m_dValue; }
            set { m_dValue = value; }
        }

        /// <summary>
        /// Attribute for the applications value
        /// </summary>
        virtual public UInt64 ValueU64
        {
            get { return m_u64Value; }
            set { m_u64Value = value; }
        }

        /// <summary>
        /// Attribute for the applications value
        /// </summary>
        virtual public Int64 ValueS64
        {
            get { return m_s64Value; }
            set { m_s64Value = value; }
        }

        /// <summary>
        /// Attribute to control validity
        /// </summary>
        virtual public bool Valid
        {
            get { return m_bValid; }
            set { m_bValid = value; }
        }

        #endregion

        #region Private member variables

        private UInt32 m_u32Address;
        private UInt16 m_u16DereferenceDepth;
        private UInt32 m_u32Offset0;
        private UInt32 m_u32Offset1;
        private UInt32 m_u32Offset2;

            /// <summary>
            /// Three separate stores; writing one never updates the others. Which one is meaningful
            /// depends on the type family.
            /// </summary>
            private double m_dValue;
            private UInt64 m_u64Value;
            private Int64 m_s64Value;

        private bool m_bValid;
        private BaseType m_eType;
        private string m_platformName;
        private string m_boardName;
        #endregion
        #region Private functions

        /// <summary>
        /// Maps each supported base type to its pointer type. Any other value comes back unchanged.
        /// setPtrTypeFromBaseType never passes such a value, because it checks isSupportedBaseType
        /// first.
        /// </summary>
        private BaseType baseToPtr(BaseType aDSType)
        {
            switch (aDSType)
            {
                case BaseType.bsInt8:
                    return BaseType.bsPtrInt8;

                case BaseType.bsUInt8:
                    return BaseType.bsPtrUInt8;

                case BaseType.bsInt16:
                    return BaseType.bsPtrInt16;

                case BaseType.bsUInt16:
                    return BaseType.bsPtrUInt16;

                case BaseType.bsInt32:
                    return BaseType.bsPtrInt32;

                case BaseType.bsUInt32:
                    return BaseType.bsPtrUInt32;

                case BaseType.bsInt64:
                    return BaseType.bsPtrInt64;

                case BaseType.bsUInt64:
                    return BaseType.bsPtrUInt64;

                case BaseType.bsSingle:
                    return BaseType.bsPtrSingle;

                case BaseType.bsDouble:
                    return BaseType.bsPtrDouble;

                default:
                    break;
            }

            return aDSType;
        }
        #endregion

    }
}
