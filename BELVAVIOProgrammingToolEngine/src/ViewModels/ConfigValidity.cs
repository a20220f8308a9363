/*
 * Three-way result of checking a configuration: valid, incomplete or invalid.
 */
namespace SequenceTool.ViewModels {
	public enum ConfigValidity {		
		Valid,
		Incomplete,
		Invalid,
	}
}
