/*
 * Hands callers the file readers and the reflection data they need to walk the record types. Each
 * CreateXDal method builds one reader by loading the FileReadWriterDAL assembly by name and
 * creating the class of the given name inside it. Each Assembly-returning method writes a Model or
 * ModelInsideData type into its out or ref parameter and returns the assembly that defines that
 * type. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Reflection;
using IDAL;

namespace DALFactory
{
    /// <summary>
    /// Hands out the record types that the file readers walk and the readers themselves. The
    /// readers live in the FileReadWriterDAL assembly, which is loaded by name so that this
    /// factory does not depend on it.
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// Also used as the namespace prefix, because Create joins it to the class name. The
        /// readers must therefore sit in a namespace spelled like the assembly; for example,
        /// CreateDataDal asks for FileReadWriterDAL.Data.
        /// </summary>
        const string DalAssembly = "FileReadWriterDAL";

        static T Create<T>(string className)
        {
            // Assembly.Load throws when FileReadWriterDAL cannot be found. CreateInstance uses the
            // class's public parameterless constructor and returns null when no class of that name
            // exists, so the cast then hands the caller null. A class that exists but does not
            // implement T makes the cast throw InvalidCastException.
            return (T)Assembly.Load(DalAssembly).CreateInstance(DalAssembly + "." + className);
        }

        /// <summary>
        /// Every call builds a new reader, so a property kept on a reader (INDEX_POSITION, where
        /// its interface has one) is not shared between two calls to the same creator.
        /// </summary>
        public static IData CreateDataDal() { return Create<IData>("Data"); }
        public static IJENR CreateJENRDal() { return Create<IJENR>("JENR"); }
        public static IStart CreateStartDal() { return Create<IStart>("Start"); }
        public static IDynamicMishudarMasof CreateDynamicMishudarMasofDal() { return Create<IDynamicMishudarMasof>("DynamicMishudarMasof"); }
        public static IParamSolekManpik CreateParamSolekManpikDal() { return Create<IParamSolekManpik>("ParamSolekManpik"); }
        public static IParammSolekCartTayar CreateParammSolekCartTayarDal() { return Create<IParammSolekCartTayar>("ParammSolekCartTayar"); }
        public static IParammClalim CreateParammClalimDal() { return Create<IParammClalim>("ParammClalim"); }
        public static IVector_5_4 CreateVector_5_4Dal() { return Create<IVector_5_4>("Vector_5_4"); }
        public static IVector_5_6 CreateVector_5_6Dal() { return Create<IVector_5_6>("Vector_5_6"); }
        public static IVector_5_12 CreateVector_5_12Dal() { return Create<IVector_5_12>("Vector_5_12"); }
        public static IVector_5_18 CreateVector_5_18Dal() { return Create<IVector_5_18>("Vector_5_18"); }
        public static IVector_5_34 CreateVector_5_34Dal() { return Create<IVector_5_34>("Vector_5_34"); }
        public static IVector_5_44 CreateVector_5_44Dal() { return Create<IVector_5_44>("Vector_5_44"); }
        public static IVector_5_64 CreateVector_5_64Dal() { return Create<IVector_5_64>("Vector_5_64"); }
        public static IVector_5_91 CreateVector_5_91Dal() { return Create<IVector_5_91>("Vector_5_91"); }

        /// <summary>
        /// Every Assembly-returning method below goes through here. It stores t in type and returns
        /// the assembly that defines t, so one call gives both the type to reflect on and the
        /// assembly it comes from.
        /// </summary>
        static Assembly Of(Type t, out Type type)
        {
            type = t;
            return t.Assembly;
        }

        /// <summary>The Model type of the given name ("Ipay_defs", "TouristParams", ...), or null.</summary>
        public static Type CreateType(string name)
        {
            // Only the assembly that defines Model.HeaderInfo is searched, and the name is
            // prefixed with "Model.". The lookup is case-sensitive and returns null when nothing
            // matches. For example, "TouristParams" finds Model.TouristParams, while
            // "touristparams", or a type outside the Model namespace, gives null.
            return typeof(Model.HeaderInfo).Assembly.GetType("Model." + name);
        }

        public static Type CreateParams() { return typeof(Model.ParmData); }
        /// <summary>
        /// The caller fixes T at compile time, so no lookup happens here.
        /// </summary>
        public static Type GetGenericType<T>() { return typeof(T); }
        /// <summary>
        /// These two return the MethodFields1 and MethodFields2 types used with vector 5_90. The
        /// factory does not choose between them; the caller does.
        /// </summary>
        public static Type GetTypeVector90Method1() { return typeof(Model.MethodFields1); }
        public static Type GetTypeVector90Method2() { return typeof(Model.MethodFields2); }

        /// <summary>
        /// The value passed in through ref is ignored, because Of assigns its out parameter before
        /// returning. Callers must still initialise the variable, as ref requires. For example, a
        /// variable holding typeof(string) comes back holding typeof(Model.HeaderInfo), and the
        /// method returns HeaderInfo's assembly.
        /// </summary>
        public static Assembly CreateHeader(ref Type type) { return Of(typeof(Model.HeaderInfo), out type); }
        public static Assembly CreateAssemblyHeaderClubs(ref Type type) { return Of(typeof(Model.HeaderClubsInfo), out type); }
        public static Assembly CreateDynamicMishudarMasof(ref Type type) { return Of(typeof(Model.DynamicMishudarMasofInfo), out type); }
        public static Assembly CreateParamSolekManpik(ref Type type) { return Of(typeof(Model.ParamSolekManpikInfo), out type); }
        public static Assembly CreateIpay_defs(ref Type type) { return Of(typeof(Model.Ipay_defs), out type); }
        /// <summary>
        /// These three return whichever assembly defines the ModelInsideData type. That need not be
        /// the assembly that CreateType searches.
        /// </summary>
        public static Assembly GetAssemblyTypeDataInfo(ref Type type) { return Of(typeof(ModelInsideData.DataInfo), out type); }
        public static Assembly GetAssemblyTypeJENRInfo(ref Type type) { return Of(typeof(ModelInsideData.JENRInfo), out type); }
        public static Assembly GetAssemblyTypeStartInfo(ref Type type) { return Of(typeof(ModelInsideData.StartInfo), out type); }
        public static Assembly GetAssemblyTypeDownload_1802(ref Type type) { return Of(typeof(Model.DownloadInfo_1802), out type); }
        public static Assembly GetAssemblyTypeMesparMoadonCal(ref Type type) { return Of(typeof(Model.MesparMoadonCalInfo_3_6_4), out type); }
        public static Assembly GetAssemblyTypeMoadonLeumiCard(ref Type type) { return Of(typeof(Model.MoadonLeumiCardInfo_3_6_3), out type); }
        public static Assembly GetAssemblyTypeMuadonIsracart(ref Type type) { return Of(typeof(Model.MuadonIsracartInfo_3_6_1), out type); }
        public static Assembly GetAssemblyTypeParammClalim(ref Type type) { return Of(typeof(Model.ParammClalimInfo), out type); }
        public static Assembly GetAssemblyTypeParammSolekCartTayar(ref Type type) { return Of(typeof(Model.ParammSolekCartTayarInfo), out type); }
        public static Assembly GetAssemblyTypeTecrotCartPL(ref Type type) { return Of(typeof(Model.TecrotCartPLInfo_4_1), out type); }
        public static Assembly GetAssemblyTypeTekrotCartTayar(ref Type type) { return Of(typeof(Model.TekrotCartTayarInfo_4_4), out type); }
        public static Assembly GetAssemblyTypeTkefimIsra_6_1(ref Type type) { return Of(typeof(Model.TkefimIsraInfo_6_1), out type); }
        public static Assembly GetAssemblyTypeTkefimCal_6_2(ref Type type) { return Of(typeof(Model.TkefimCalInfo_6_2), out type); }
        public static Assembly GetAssemblyTypeTkefimFuture_6_3(ref Type type) { return Of(typeof(Model.TkefimFutureInfo_6_3), out type); }
        public static Assembly GetAssemblyTypeVector4(ref Type type) { return Of(typeof(Model.VectorInfo_5_4), out type); }
        public static Assembly GetAssemblyTypeVector6(ref Type type) { return Of(typeof(Model.VectorInfo_5_6), out type); }
        public static Assembly GetAssemblyTypeVector15(ref Type type) { return Of(typeof(Model.VectorInfo_5_15), out type); }
        public static Assembly GetAssemblyTypeVector18(ref Type type) { return Of(typeof(Model.VectorInfo_5_18), out type); }
        public static Assembly GetAssemblyTypeVector31(ref Type type) { return Of(typeof(Model.VectorInfo_5_31), out type); }
        public static Assembly GetAssemblyTypeVector34(ref Type type) { return Of(typeof(Model.VectorInfo_5_34), out type); }
        public static Assembly GetAssemblyTypeVector41(ref Type type) { return Of(typeof(Model.VectorInfo_5_41), out type); }
        public static Assembly GetAssemblyTypeVector44(ref Type type) { return Of(typeof(Model.VectorInfo_5_44), out type); }
        public static Assembly GetAssemblyTypeVector60(ref Type type) { return Of(typeof(Model.VectorInfo_5_60), out type); }
        public static Assembly GetAssemblyTypeVector61(ref Type type) { return Of(typeof(Model.VectorInfo_5_61), out type); }
        public static Assembly GetAssemblyTypeVector64(ref Type type) { return Of(typeof(Model.VectorInfo_5_64), out type); }
        public static Assembly GetAssemblyTypeVector80(ref Type type) { return Of(typeof(Model.VectorInfo_5_80), out type); }
        public static Assembly GetAssemblyTypeVector81(ref Type type) { return Of(typeof(Model.VectorInfo_5_81), out type); }
        public static Assembly GetAssemblyTypeVector82(ref Type type) { return Of(typeof(Model.VectorInfo_5_82), out type); }
        public static Assembly GetAssemblyTypeVector83(ref Type type) { return Of(typeof(Model.VectorInfo_5_83), out type); }
        public static Assembly GetAssemblyTypeVector90(ref Type type) { return Of(typeof(Model.VectorInfo_5_90), out type); }
        public static Assembly GetAssemblyTypeVector91(ref Type type) { return Of(typeof(Model.VectorInfo_5_91), out type); }
        public static Assembly GetAssemblyTypeVector92(ref Type type) { return Of(typeof(Model.VectorInfo_5_92), out type); }
        public static Assembly GetAssemblyTypeVector93(ref Type type) { return Of(typeof(Model.VectorInfo_5_93), out type); }
        public static Assembly GetAssemblyTypeVector97(ref Type type) { return Of(typeof(Model.VectorInfo_5_97), out type); }
        /// <summary>
        /// These three take out rather than ref, so the caller may pass an unassigned variable. The
        /// result is the same as with the ref forms.
        /// </summary>
        public static Assembly GetAssemblyTypeVectorInfo1(out Type type) { return Of(typeof(Model.VectorInfo1), out type); }
        public static Assembly GetAssemblyTypeVector11(out Type type) { return Of(typeof(Model.VectorInfo_5_11), out type); }
        public static Assembly GetAssemblyTypeVector12(out Type type) { return Of(typeof(Model.VectorInfo_5_12), out type); }
    }
}
