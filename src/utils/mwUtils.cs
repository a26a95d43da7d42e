using app;
using UnityEngine;

namespace utils
{
    /// <summary>
    ///     Makes display objects from the library by name.
    /// </summary>
    public class mwUtils
    {
        private readonly ILibrary _library;

        public mwUtils(ILibrary library)
        {
            _library = library;
        }

        /// <summary>
        ///     A new instance of the library's movie clip with that name.
        /// </summary>
        public Transform findMovieClip(string name)
        {
            return _library.createMovieClip(name);
        }
    }
}
