/*
 * Generates a nonce string and is resolved as an OAuth dependency.
 */
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
    interface INonceGenerator : IDependency
    {
        string Generate();
    }
}
