using Application;
using Application.Commands;
using Application.Enums;
using Application.Interfaces;
using Domain.Entities;
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        public async Task<Response<RevenueResponseDto>> CreateRevenue(CreateRevenueCommand request, CancellationToken cancellationToken)
        {
            try
            {
                //Generate revenue code
                string? generatedCode = await GenerateRevenueCode(request.AgencyCode, cancellationToken);

                if (string.IsNullOrEmpty(generatedCode))
                {
                    return Response<RevenueResponseDto>.Fail("Unable to generate revenue code, please try again", 500);
                }

                if (!string.IsNullOrEmpty(request.DestinationAgencyCode))
                {
                    // Check if the revenue already exist against the agency
                    var existingRevenueLog = await _context.CollectionRevenues.FirstOrDefaultAsync(x => x.RevenueCode == generatedCode);

                    // When a destination agency is given and the code already exists, the existing
                    // row is moved to that agency instead of creating a new one. This reassignment
                    // returns 200 with the code as its message and a null payload.
                    if (existingRevenueLog != null)
                    {
                        //Update revenue with Does not exist in case agency was created later
                        var existingdestinationAgency = await _context.CollectionAgencys.FirstOrDefaultAsync(a => a.AgencyCode == request.DestinationAgencyCode);

                        // An unknown destination agency is reported as 404, as on the creation
                        // path below.
                        if (existingdestinationAgency is null)
                        {
                            return Response<RevenueResponseDto>.Fail($"This Destination Agency Code '{request.DestinationAgencyCode}' does not exist", 404);
                        }
                        existingRevenueLog.AgencyId = existingdestinationAgency.AgencyId;
                        _context.CollectionRevenues.Update(existingRevenueLog);
                        await _context.SaveChangeAsync(); 
                        return Response<RevenueResponseDto>.Success(null, generatedCode, 200);
                    }

                    // Get Does not exist Agency
                    var getDoesNotExistAgency = await _context.CollectionAgencys
                        .FirstOrDefaultAsync(a => a.AgencyCode == request.DestinationAgencyCode);

                    // An unknown destination agency is reported as 404. Without a destination
                    // agency, an invalid agency returns 500.
                    if (getDoesNotExistAgency is null)
                    {
                        return Response<RevenueResponseDto>.Fail($"This Destination Agency Code '{request.DestinationAgencyCode}' does not exist", 404);
                    }

                    var inTransitCreation = new CollectionRevenue()
                    {
                        RevenueName = request.RevenueName,
                        AgencyId = getDoesNotExistAgency.AgencyId,
                        CreatedDate = DateTime.Now,
                        IsActive = true,
                        IsBIR = false,
                        CreatedBy = "RevenueCompanion",
                        IsInternal = !request.IsExternalParty,
                        RevenueCode = generatedCode,
                    };

                    await _context.CollectionRevenues.AddAsync(inTransitCreation);
                    // If SaveChangeAsync reports zero affected rows, the result is a failure
                    // rather than an exception. The returned code is trimmed but the stored code
                    // is not.
                    return await _context.SaveChangeAsync() > 0
                        ? Response<RevenueResponseDto>.Success(new RevenueResponseDto
                        {
                            RevenueCode = inTransitCreation.RevenueCode?.Trim(),
                            RevenueName = inTransitCreation.RevenueName
                        }, "Revenue created successfully", 201) :
                     Response<RevenueResponseDto>.Fail("Revenue was not created", 500);
                } 
                else
                {
                    // Check if the Does not exist Revenue already exist
                    if (await _context.CollectionRevenues.AnyAsync(x => string.Equals(x.RevenueCode, generatedCode)))
                    {
                        // A duplicate code is rejected only when no destination agency is given.
                        // With a destination agency, a duplicate is reassigned instead.
                        return Response<RevenueResponseDto>.Fail("This Revenue code already exist, please try another one", 500);
                    }

                    // Get Agency 
                    var getAgency = await _context.CollectionAgencys
                        .FirstOrDefaultAsync(x => x.AgencyCode == request.AgencyCode);

                    if (getAgency is null)
                    {
                        return Response<RevenueResponseDto>.Fail("The agency is invalid, please choose a valid agency with an approved agency code", 500);
                    }

                    var newCreation = new CollectionRevenue()
                    {
                        RevenueName = request.RevenueName,
                        AgencyId = getAgency.AgencyId,
                        CreatedDate = DateTime.Now,
                        IsActive = true,
                        IsBIR = false,
                        CreatedBy = "RevenueCompanion",
                        IsInternal = !request.IsExternalParty,

                    };

                    if (request.Mode.ToString() == AgencyRevenueCreationModeEnum.AutoGenerated.ToString())
                    {
                        long previousId = 0;
                        // Takes the row with the highest RevenueId, which is the most recently
                        // inserted revenue, not the one with the largest code. If the table is
                        // empty, the result is null and the loop below does not run.
                        var currentRevenueCode = await _context.CollectionRevenues.OrderByDescending(x => x.RevenueId)
                         .Select(x => new { x.RevenueCode, x.RevenueId }).FirstOrDefaultAsync();
                        decimal generatedRevenueCode = 0;
                        string id = currentRevenueCode?.RevenueCode;
                        previousId = currentRevenueCode?.RevenueId ?? 0;
                        bool foundAlphaNumericCharacters = false;
                        // This loop is used to get the next RevenueCode number where the current 
                        // revenuecode has an alphanumeric character 
                        // example if current is 87998H, the next wil be 87999 and not 087999H 
                        if (currentRevenueCode != null)
                        {
                            do
                            {
                                if (decimal.TryParse(id, out generatedRevenueCode))
                                {
                                    // Increment the numeric revenue code that was found
                                    generatedRevenueCode += 1;
                                    // This flag only signals that a numeric code was found and
                                    // ends the loop. For example, when the latest codes are 87998H
                                    // and then 87998, 87998H fails to parse, 87998 parses, and the
                                    // result is 87999.
                                    foundAlphaNumericCharacters = true;
                                }
                                else
                                {
                                    // get previous revenue code  
                                    currentRevenueCode = await _context.CollectionRevenues.OrderByDescending(x => x.RevenueId)
                             .Select(x => new { x.RevenueCode, x.RevenueId }).Where(x => x.RevenueId < previousId).FirstOrDefaultAsync();
                                    if (currentRevenueCode == null)
                                    {
                                        break;
                                    }
                                    previousId = currentRevenueCode.RevenueId;
                                    id = currentRevenueCode.RevenueCode;
                                }
                            }
                            while (foundAlphaNumericCharacters == false);
                        }

                        // If the loop never ran, or walked back past the first revenue without
                        // finding a numeric code, this keeps 0 and stores the code "0".
                        // The code derived here replaces generatedCode, so it is checked for
                        // uniqueness in the same way.
                        newCreation.RevenueCode = (generatedRevenueCode).ToString();
                        if (await _context.CollectionRevenues.AnyAsync(x => string.Equals(x.RevenueCode, newCreation.RevenueCode)))
                        {
                            return Response<RevenueResponseDto>.Fail("This Revenue code already exist, please try another one", 500);
                        }
                        // check the mode that was selected ensure Revenue is generated for auto generate
                    } 
                    else
                    {
                        // This check never fires at this point. Line 25 already returns when
                        // generatedCode is null or empty.
                        if (string.IsNullOrEmpty(generatedCode))
                        {
                            return Response<RevenueResponseDto>.Fail("Kindly provide an Revenue code for this mode", 500);
                        }
                        newCreation.RevenueCode = generatedCode; 
                    }

                    await _context.CollectionRevenues.AddAsync(newCreation);
                    return await _context.SaveChangeAsync() > 0
                        ? Response<RevenueResponseDto>.Success(new RevenueResponseDto
                        {
                            RevenueCode = newCreation.RevenueCode?.Trim(),
                            RevenueName = newCreation.RevenueName
                        }, "Revenue created successfully", 201) :
                     Response<RevenueResponseDto>.Fail("Revenue was not created", 500);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its stack trace. The caller never sees exception
                // details.
                _logger.LogCritical(ex, "An error has occurred on EntityManagerAsync, CreateRevenue");
                return Response<RevenueResponseDto>.Fail("An error occurred while creating the Revenue", 500);
            }

        }
    }
}
