namespace Elvelio
{
}
