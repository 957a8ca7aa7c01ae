/*
 * Generic result envelope with a success flag, message, optional status code, error list and data
 * payload. Constructors and static factories fill it in fixed patterns: the success factories set
 * 200 or 201 and clear Errors, while failures default to 400 and leave Data at default(T). The
 * async variants wrap the same objects in completed tasks and do no asynchronous work.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Application
{
    public class Response<T>
    {
        public Response() { }
        /// <summary>
        /// Unlike the factories, this leaves StatusCode null unless one is given, and Errors stays
        /// null.
        /// </summary>
        public Response(T data, bool succeed, string message = null, int? statusCode = null)
        {
            Succeeded = succeed;
            Message = message;
            StatusCode = statusCode;
            Data = data;
        }
        public Response(string message)
        {
            Succeeded = false;
            Message = message;
            StatusCode = 400;
        }
        /// <summary>
        /// The status follows the flag: true gives 200, false gives 400.
        /// </summary>
        public Response(string message, bool succeed)
        {
            Succeeded = succeed;
            Message = message;
            StatusCode = succeed ? 200 : 400;
        }
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public int? StatusCode { get; set; }
        public List<string> Errors { get; set; }
        public T Data { get; set; }

        public static Response<T> Success(T data, string message = "Success", int statusCode = 200)
        {
            return new Response<T>
            {
                Succeeded = true,
                Message = message,
                StatusCode = statusCode,
                Data = data,
                Errors = null
            };
        }
        public static Response<T> Created(T data, string message = "Created successfully")
        {
            return new Response<T>
            {
                Succeeded = true,
                Message = message,
                StatusCode = 201,
                Data = data,
                Errors = null
            };
        }
        public static Task<Response<T>> SuccessAsync(T data, string message = "Success") => Task.FromResult(Success(data, message));

        public static Task<Response<T>> FailAsync(string message) => Task.FromResult(Fail(message));

        /// <summary>
        /// Example: Fail("Not found", 404) gives Succeeded false, StatusCode 404, Errors null and
        /// Data at default, which is null for a reference-type T.
        /// </summary>
        public static Response<T> Fail( string message, int statusCode = 400,List<string> errors = null)
        {
            return new Response<T>
            {
                Succeeded = false,
                Message = message,
                StatusCode = statusCode,
                Data = default,
                Errors = errors
            };
        }
    }
}
