/*
 * Response envelope with a success flag, message and optional payload; the factories set Success
 * so callers never set it by hand.
 */
namespace Vech_API.Models
{
    public class ApiResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        /// <summary>
        /// Data stays null in this overload.
        /// </summary>
        public static ApiResponse SuccessResponse(string message)
        {
            return new ApiResponse
            {
                Success = true,
                Message = message
            };
        }

        public static ApiResponse SuccessResponse(string message, object data)
        {
            return new ApiResponse
            {
                Success = true,
                Message = message,
                Data = data
            };
        }

        /// <summary>
        /// Failures never carry Data, only a message.
        /// </summary>
        public static ApiResponse Fail(string message)
        {
            return new ApiResponse
            {
                Success = false,
                Message = message
            };
        }
    }
}
