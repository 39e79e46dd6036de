/*
 * Immutable record pairing an application's numeric id and string identifier with its encryption
 * key, all fixed at construction.
 */
namespace Lorronix.Content.Applications.Services;

public class ApplicationEncryptionData : object
{
    public int Id { get; }

    public string Identifier { get; }

    public string EncryptionKey { get; }

    public ApplicationEncryptionData(int id, string identifier, string encryptionKey)
        : base()
    {
        this.Id = id;
        this.Identifier = identifier;
        this.EncryptionKey = encryptionKey;
    }
}
