// Stand-in for the maker's common data types (torneTec.Common.DataTypes), which are not
// available outside the maker's installation: only the enum members the library names.
namespace torneTec.Common.DataTypes
{
    public enum BaseType
    {
        bsInt8,
        bsUInt8,
        bsInt16,
        bsUInt16,
        bsInt32,
        bsUInt32,
        bsInt64,
        bsUInt64,
        bsSingle,
        bsDouble,
        bsPtrInt8,
        bsPtrUInt8,
        bsPtrInt16,
        bsPtrUInt16,
        bsPtrInt32,
        bsPtrUInt32,
        bsPtrInt64,
        bsPtrUInt64,
        bsPtrSingle,
        bsPtrDouble
    }
}
