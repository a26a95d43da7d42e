/*
 * Ad manager contract with a single parameterless show call.
 */
namespace advertising {
    public interface IAdsManager {
        void show();
    }
}
