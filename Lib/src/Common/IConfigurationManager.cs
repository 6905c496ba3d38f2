/*
 * Key-value settings store contract with string and bool getters and setters.
 */
namespace Lib.Common
{
    public interface IConfigurationManager
    {
        string GetString(string key);

        void SetString(string key, string value);

        bool GetBool(string key);

        void SetBool(string key, bool value);
    }
}
