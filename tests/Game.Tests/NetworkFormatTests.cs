/*
 * Checks that Deck and Packet text reads back into equal objects, and that TcpSocket cuts a byte
 * stream into packets at each \x04 terminator. Deck text is tab-separated: the id, the name, then
 * pairs of card id and amount. A string whose last card id has no amount reads back as null.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class NetworkFormatTests
{
    [Fact]
    public void DeckReadsBackFromItsOwnText()
    {
        Deck deck = Deck.fromString("3\tMy Deck\t12\t2\t7\t1");
        Deck again = Deck.fromString(deck.ToString());
        Assert.Equal(3, again.id);
        Assert.Equal("My Deck", again.deck_name);
        Assert.Equal(new[] { 12, 7 }, again.cards.ConvertAll(c => c.card_id));
        Assert.Equal(new[] { 2, 1 }, again.cards.ConvertAll(c => c.card_amount));
        Assert.Null(Deck.fromString("3\tMy Deck\t12"));
    }

    [Fact]
    public void PacketReadsBackWithAndWithoutParameters()
    {
        // Parameters that hold commas and spaces come back as two separate entries, not one.
        Packet packet = Packet.fromString(new Packet("moveunit", "(1.00, 2.00)", "(3.00, 2.00)").ToString());
        Assert.Equal("moveunit", packet.command_id);
        Assert.Equal(new[] { "(1.00, 2.00)", "(3.00, 2.00)" }, packet.parameter);

        Packet bare = new Packet("nextturn");
        Packet read = Packet.fromString(bare.ToString());
        Assert.Equal("nextturn", read.command_id);
        // The timestamp set by the constructor is carried through the text and read back
        // unchanged.
        Assert.Equal(bare.timestamp, read.timestamp);
        Assert.Null(Packet.fromString(""));
    }

    [Fact]
    public void TcpSocketSplitsAndJoinsPacketsAcrossReads()
    {
        // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        TcpSocket client = new TcpSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (Socket server = listener.AcceptSocket())
        {
            // Both packets go out in one write, so a single Receive must split them at each
            // terminator.
            string two = new Packet("chat", "hello").ToString() + "\x04" + new Packet("readybtn").ToString() + "\x04";
            server.Send(Encoding.UTF8.GetBytes(two));
            Thread.Sleep(200);
            Packet[] packets = client.Receive();
            Assert.Equal(new[] { "chat", "readybtn" }, System.Array.ConvertAll(packets, p => p.command_id));

            string split = new Packet("setround", "4").ToString() + "\x04";
            // The first 10 characters stop inside the packet, before its terminator. Receive holds
            // them back and returns nothing until the rest arrives.
            server.Send(Encoding.UTF8.GetBytes(split.Substring(0, 10)));
            Thread.Sleep(200);
            Assert.Empty(client.Receive());
            server.Send(Encoding.UTF8.GetBytes(split.Substring(10)));
            Packet last = Assert.Single(client.Receive());
            Assert.Equal("setround", last.command_id);
            Assert.Equal(new[] { "4" }, last.parameter);
        }
        listener.Stop();
    }
}
