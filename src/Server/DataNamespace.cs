// Several server files import the namespace "data"; it holds no types.
namespace data
{
}
