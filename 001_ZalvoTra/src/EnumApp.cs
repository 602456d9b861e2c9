/*
 * Groups the application identifier strings as constants, one per app variant. The _IOS and
 * _HUAWEI suffixes mark the entries for those targets, and unsuffixed names are the default
 * entries.
 */
namespace ZalvoTra
{
    public class EnumApp
    {
        public const string SCHOOLNET = "cl.fenbetor.SchoolNet_Mobile";
        public const string SCHOOLNET_IOS = "cl.fenbetor.SchoolNet-Mobile";
        public const string PELREFEN = "cl.fenbetor.pelrefenfamilia";
        public const string PELREFEN_HUAWEI = "com.fenbetor.pelrefenfamilia.huawei";
        public const string FENRITRO = "cl.fenbetor.Fenritro_Digital";
        public const string FENRITRO_IOS = "cl.fenbetor.fenritro-digital";
        public const string FENRITRO_HUAWEI = "com.fenbetor.Fenritro_Digital.huawei";
        public const string MH = "cl.fenbetor.VelteDor";
        public const string MH_IOS = "com.fenbetor.veltedor";
        public const string MH_HUAWEI = "com.fenbetor.VelteDor.huawei";
    }
}
