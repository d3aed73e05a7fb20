/*
 * Five thumbnail sizes, smallest first, numbered 0 to 4.
 */
namespace ixvatro.synclient.domain.service
{
    public enum ThumbnailSize
    {
        Small,

        Medium,

        Large,

        ExtraLarge,

        ExtraLarge2
    };
}
