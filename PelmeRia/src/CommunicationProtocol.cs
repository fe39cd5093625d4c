/*
 * Protocol choices take implicit values from 0, so reordering the members changes their numbers.
 */
namespace PelmeRia
{
    public enum CommunicationProtocol
    {
        V7,
        V9,
        ZKProSDK,
        ComWithObsoleteSpider,
        LongComWithObsoleteSpider,
        btidProtocol
    }
}
