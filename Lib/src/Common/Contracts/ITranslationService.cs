/*
 * Resolves a string by key; params lets callers pass zero or more values.
 */
namespace Lib.Common.Contracts
{
	public interface ITranslationService
	{
		string GetString(string key, params string[] values);
	}
}
