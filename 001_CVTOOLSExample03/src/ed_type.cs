/*
 * Declares an enumeration with two values, ed_threshold and ed_gradient.
 */
namespace CVTOOLSExample03 {
    public enum ed_type {
        ed_threshold,
        ed_gradient
    };
}
