/*
 * A generic result holding a success flag, an error message and an untyped value.
 */
namespace TheInventoryManager.Domain.Server
{
    public class Response
    {
        public bool IsSucess { get; set; }
        public string ErrorMessage { get; set; }
        public object Value { get; set; }
    }
}
