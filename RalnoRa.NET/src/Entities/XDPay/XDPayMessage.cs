/*
 * Generic message pairing a kind with a typed payload; the data-only constructor sets Kind to
 * None, and the parameterless one leaves both at their defaults.
 */
namespace RalnoRa.Entities.XDPay
{
    public class XDPayMessage<T>
    {
        public XDPayMessageKind Kind { get; set; }

        public T Data { get; set; }

        public XDPayMessage()
        {
        }

        public XDPayMessage(T data)
        {
            Kind = XDPayMessageKind.None;
            Data = data;
        }

        public XDPayMessage(XDPayMessageKind kind, T data)
        {
            Kind = kind;
            Data = data;
        }
    }
}
