/*
 * Generates a timestamp as a string and is resolved as an OAuth dependency.
 */
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
    interface ITimestampGenerator : IDependency
    {
        string Generate();
    }
}
