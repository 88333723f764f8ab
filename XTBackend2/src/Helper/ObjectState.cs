/*
 * Names the editing states of an object: Browse is 0, Edit 1 and Create 2.
 */
namespace XTBackend2.Helper
{
    public enum ObjectState { Browse = 0, Edit, Create };
}
