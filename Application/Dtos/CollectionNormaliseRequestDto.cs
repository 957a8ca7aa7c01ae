/*
 * Batch of normalisation items under one merchant code, with a separate count of payment items
 * sent alongside the list.
 */
using Application.Models.Collections;
using Domain.Entities;
using System.Collections.Generic;

namespace Application.Dtos
{
    public class CollectionNormaliseRequestDto 
    {
        public string MerchantCode { get; set; }
        public int PaymentItemCount { get; set; }
        public List<CollectionNormaliseDto> CollectionNormaliseItems { get; set; }
       
    }
}
