/*
 * Severity levels that pick the color and label of each log line.
 */
namespace Assets.Common.Source {
	public enum SFLogTypes {
		ERROR,
		WARNING,
		INFO,
		VERBOSE
	}
}
