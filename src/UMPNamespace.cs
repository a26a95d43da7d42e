// Door, Escalator and TAutobusView import the UMP (Universal Media Player) SDK's namespace but use
// no type from it; it must exist for the import to compile.
namespace UMP { }
