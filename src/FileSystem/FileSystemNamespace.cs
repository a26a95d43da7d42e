// ProjectInstaller imports a namespace FileSystem; the file system types live in Engine.FileSystem.
namespace FileSystem
{
}
