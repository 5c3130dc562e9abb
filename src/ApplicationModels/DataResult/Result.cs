/*
 * Wraps an operation's outcome as a ResultType, a sequence of error messages and an optional
 * payload. The constructors cover success with or without data and failure with one or many
 * errors.
 */
using System.Collections.Generic;

namespace ApplicationModels.DataResult
{
    /// <summary>
    /// 数据处理分层，如果是Manager层，可以返回具体的Dto，如果是Service层，需要返回DataResult
    /// 如果只是不需要返回DTO，只需要Errors返回DataResult，不带泛型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Result<T>
    {
        public ResultType Type { get; set; }

        public IEnumerable<string> Errors { get; set; }

        public T Data { get; set; }

        /// <summary>
        /// Leaves Errors null, whereas the data constructor sets an empty list, so readers of
        /// Errors may see either.
        /// </summary>
        public Result()
        {
            Type = ResultType.Ok;
        }

        public Result(T data)
        {
            Data = data;
            Type = ResultType.Ok;
            Errors = new List<string>();
        }

        /// <summary>
        /// Stores the given sequence as is, so passing null leaves Errors null.
        /// </summary>
        public Result(ResultType type, IEnumerable<string> errors)
        {
            Type = type;
            Errors = errors;
        }

        public Result(ResultType type, string error)
        {
            Type = type;
            Errors = new List<string>() { error };
        }

        public Result(ResultType type, string error, T data)
        {
            Type = type;
            Errors = new List<string>() { error };
            Data = data;
        }
        
        public Result(ResultType type, IEnumerable<string> errors, T data)
        {
            Type = type;
            Errors = errors;
            Data = data;
        }
    }
}
