/*
 * Signs content with the consumer and token secrets, and reports the name of its algorithm.
 */
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
    interface ISignatureGenerator : IDependency
    {
        string AlgorithmName { get; }
        string Sign(string consumerSecret, string tokenSecret, string content);
    }
}
