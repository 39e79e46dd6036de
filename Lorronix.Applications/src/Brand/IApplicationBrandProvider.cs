/*
 * Supplies the brand, the application name and the application title as strings.
 */
namespace Lorronix.Applications.Brand;

public interface IApplicationBrandProvider
{
    string GetBrand();

    string GetApplicationName();

    string GetApplicationTitle();
}
